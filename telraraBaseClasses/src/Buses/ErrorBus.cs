/*
 * Forwards error messages and log clearing to LogBus, so both end up in the same debug log file.
 */
using telrara.Info;

namespace telrara.Buses
{
    public static class ErrorBus
    {
        public static void addError(MessagePriority priority, string message)
        {
            LogBus.addRecord(priority, message);
        }

        public static void clearLog()
        {
            LogBus.clearLog();
        }
    }
}
