/*
 * Abstract contract for writing a dictionary of named record lists to a stream and reading it
 * back. Each direction has an overload that also takes a progress callback with an Int32 argument.
 * deserialize is handed the target dictionary rather than returning one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using telrara.Data;
using telrara.Objects;

namespace telrara.Project
{
    public abstract class DataSerializer
    {
        public abstract void serialize(Dictionary<string, List<IDataRecord>> data, Stream stream);
        public abstract void serialize(Dictionary<string, List<IDataRecord>> data, Stream stream, Action<Int32> progressCallback);
        public abstract void deserialize(Dictionary<string, List<IDataRecord>> data, Stream stream);
        public abstract void deserialize(Dictionary<string, List<IDataRecord>> data, Stream stream, Action<Int32> progressCallback);
    }
}
