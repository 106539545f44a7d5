/*
 * Declares a query that carries an int operation code, an IModel and a ResultCode. Named Object
 * parameters are written with setParameter and read back typed, with an optional default, and
 * isParameterExists checks whether a name is present.
 */
using System;

using telrara.Model;

namespace telrara.Executors
{
    public interface IQuery
    {
        void setParameter(String parameterName, Object value);
        T getParameter<T>(String parameterName);
        T getParameter<T>(String parameterName, T defaultValue);
        bool isParameterExists(String parameterName);

        int OperationCode { get; set; }
        IModel Model { get; set; }
        telrara.Info.ResultCode ResultCode { get; set; }
    }
}
