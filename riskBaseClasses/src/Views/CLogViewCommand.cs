/*
 * Holds a single settable IsClosingEnabled flag with no behavior attached.
 */
namespace rsk.Views
{
    public class CLogViewCommand
    {
        public bool IsClosingEnabled { get; set; }
    }
}
