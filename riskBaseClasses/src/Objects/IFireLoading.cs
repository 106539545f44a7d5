/*
 * Declares a fire-load model whose parameters k, F, v, b, psi, Qn and tmax, together with
 * FireType, produce a chart series over the given times in seconds. MessageErrors is a settable
 * text field.
 */
using Chart;
using System;
using System.Collections.Generic;

namespace rsk.Objects
{
    public interface IFireLoading : telrara.Objects.IObject, ICloneable
    {
        bool FireLoadingEnabled { get; set; }
        bool IsLinear { get; }

        string FireType { get; set; }

        double k { get; set; }
        double F { get; set; }
        double v { get; set; }
        double b { get; set; }
        double psi { get; set; }
        double Qn { get; set; }
        double tmax { get; set; }

        string MessageErrors { get; set; }

        ISeriesData getSeriesData(List<double> times_seconds);
    }
}
