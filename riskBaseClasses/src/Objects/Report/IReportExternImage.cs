/*
 * Report object exposing a read-only System.Drawing image as its source.
 */
using telrara.Objects;
using System.Drawing;

namespace rsk.Objects.Report
{
    public interface IReportExternImage : IObject
    {
        Image SourceImage { get; }
    }
}
