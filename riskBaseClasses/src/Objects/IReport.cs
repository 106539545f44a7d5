/*
 * Declares only a report path and, unlike the other interfaces here, extends no base interface.
 */
using telrara.Objects;

namespace rsk.Objects
{
    public interface IReport
    {
        string ReportPath { get; set; }
    }
}
