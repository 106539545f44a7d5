/*
 * Declares a chart image held as a stream, which is set and read back through a pair of methods.
 */
using telrara.Objects;
using System;
using System.IO;

namespace rsk.Objects
{
    public interface IReportChartImage : IObject, ICloneable
    {
        void setImageStream(Stream stream);
        Stream getImageStream();
    }
}
