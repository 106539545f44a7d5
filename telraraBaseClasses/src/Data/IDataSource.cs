using System;
using System.Linq;

// include for simplifying object use 
using telrara.Objects;

namespace telrara.Data
{
    /*
     * Parent class for importing data from other application into progins model
     * Developer must overrite this class for any new data source. For example, for different databases
     * etc..
     */
    public interface IDataSource : IObject, ICloneable
    {
        string DataSourceId { get; set; }
    }
}
