/*
 * Appends timestamped lines to a debug_log.txt whose full path comes from CCommonFunctions,
 * opening and closing the file for each record.
 */
using System;
using System.Text;
using System.IO;
using telrara.Info;
using telrara.Common;

namespace telrara.Buses
{
    public static class LogBus
    {
        static string _debug_logFileName = CCommonFunctions.getFullFileNameFromCommonApp(@"debug_log.txt");

        public static void addRecord(MessagePriority priority, string message)
        {
            writeToFile(priority, message);
        }

        internal static void clearLog()
        {
            // File.Delete does nothing when the file is missing, and the next record creates the
            // file again.
            File.Delete(_debug_logFileName);
        }

        private static void writeToFile(MessagePriority priority, string message)
        {
            // Each line holds the local time, the fixed text "Sender: ErrorBus", the priority name
            // and the message.
            StringBuilder builder = new StringBuilder(DateTime.Now.ToString() + " ");
            builder.Append("Sender: ErrorBus ");
            builder.Append("Priority: " + priority.ToString() + " ");
            builder.Append("Message: " + message);

            using (StreamWriter stream = File.AppendText(_debug_logFileName))
            {
                stream.WriteLine(builder.ToString());
            }
        }
    }
}
