/*
 * Declares a filter that takes a list of IDataRecord and returns a list of the same type.
 */
using System.Collections.Generic;

namespace telrara.Data.Filters
{
    public interface IDataFilter
    {
        List<IDataRecord> filter(List<IDataRecord> records);
    }
}
