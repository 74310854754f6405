/*
 * One log record. It stamps the local time at construction and can render itself as text for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Radiant.Boxes.Event
{
    public class LogEntry
    {
        /// <summary>
        /// Details may be null, and ToString then skips them.
        /// </summary>
        public LogEntry(String message, Exception exception, LogSeverity severity, Dictionary<String, String> details)
        {
            Time = DateTime.Now;
            Message = message;
            Exception = exception;
            Severity = severity;
            Details = details;

        }

        public DateTime Time { get; private set; }
        public String Message { get; private set; }

        public Exception Exception { get; private set; }

        public LogSeverity Severity { get; private set; }

        public Dictionary<String, String> Details { get; private set; }

        /// <summary>
        /// Orders entries by creation time, and any entry sorts after null.
        /// </summary>
        public Int32 CompareTo(LogEntry other)
        {
            if (other == null) return 1;
            else return Time.CompareTo(other.Time);
        }

        /// <summary>
        /// Output is a "(Severity) Message:" line, then an Exception line when there is one, then
        /// one "key: value" line for each detail.
        /// </summary>
        public override String ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine($"({Severity}) Message: {Message}");
            if (Exception != null) sb.AppendLine("Exception: " + Exception);
            if (Details != null) { foreach (var pair in Details) { sb.AppendLine(pair.Key + ": " + pair.Value); } }

            return sb.ToString();
        }
    }
}
