/*
 * Declares a report image read as a System.Drawing image, with a settable source path.
 */
using System;
using telrara.Objects;
using telrara.Data;
using System.Drawing;

namespace rsk.Objects
{
    public interface IReportImage : IObject, ICloneable
    {
        Image SourceImage { get; }
        string SourcePath { get; set; }
    }
}
