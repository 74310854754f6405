/*
 * Contract for a logger that keeps its entries, can be switched on and off, and raises an event
 * for each entry it adds. Each severity has overloads taking a message, an exception, or both,
 * plus optional details.
 */
using System;
using System.Collections.Generic;

namespace Radiant.Boxes.Event
{
    public interface ILogger
    {
        Boolean IsUnitTest { get; set; }
        Boolean Enabled { get; set; }

        IEnumerable<LogEntry> Log { get; }

        String LoggingDescription { get; }

        void Info(String msg, Object details = null);
        void Warning(String msg, Object details = null);
        void Warning(Exception e, Object details = null);
        void Warning(Exception e, String msg, Object details = null);
        void Error(String msg, Object details = null);
        void Error(Exception e, Object details = null);
        void Error(Exception e, String msg, Object details = null);

        event Action<LogEntry> OnEntryAddedCallback;
    }

    /// <summary>
    /// Higher values mean more serious entries.
    /// </summary>
    public enum LogSeverity
    {
        Info = 0,
        Warning = 1,
        Error = 2
    }
}
