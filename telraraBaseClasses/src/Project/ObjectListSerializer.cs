/*
 * Abstract contract for writing an object list to a stream with progress reporting; deserialize
 * takes only the stream and returns nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using telrara.Objects;

namespace telrara.Project
{
    public abstract class ObjectListSerializer
    {
        public abstract void serialize(List<IObject> objects, Stream stream, Action<Int32> progressCallback);
        public abstract void deserialize(Stream stream, Action<Int32> progressCallback);
    }
}
