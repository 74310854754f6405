/*
 * Keeps log entries in an in-process list behind one lazily created shared instance. Every public
 * logging overload ends in AddToLog, which does nothing unless Enabled is set. Otherwise it builds
 * a LogEntry, appends it under a lock and raises OnEntryAddedCallback outside that lock, on the
 * caller's thread.
 */
using System;
using System.Collections.Generic;

namespace Radiant.Boxes.Event
{
    public sealed class MemLogger : ILogger
    {
        private MemLogger()
        {
            LoggingDescription = "Logs to memory. When the program terminates the log is lost.";
        }
        /// <summary>
        /// The field is volatile so the double-checked lock in Instance never hands out a
        /// half-built object.
        /// </summary>
        private static volatile MemLogger s_instance;
        private Object _locker = new Object();
        private static object s_syncRoot = new Object();

        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists, and the second
        /// check inside it stops two threads from both creating one.
        /// </summary>
        public static MemLogger Instance
        {
            get
            {
                if (s_instance == null)
                {
                    lock (s_syncRoot)
                    {
                        if (s_instance == null)
                            s_instance = new MemLogger();
                    }
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Returns the list itself, so entries added later show up through it.
        /// </summary>
        public IEnumerable<LogEntry> Log { get { return _log; } }

        /// <summary>
        /// Starts false, so nothing is recorded until a caller turns logging on.
        /// </summary>
        public Boolean Enabled { get; set; }

        public event Action<LogEntry> OnEntryAddedCallback;

        public String LoggingDescription { get; private set; }

        public Boolean IsUnitTest { get; set; }

        public void Info(String msg, Object details = null)
        {
            AddToLog(null, msg, LogSeverity.Info, details);
        }

        public void Warning(String msg, Object details = null)
        {
            AddToLog(null, msg, LogSeverity.Warning, details);
        }

        /// <summary>
        /// Uses the exception's message as the entry text, so e must not be null.
        /// </summary>
        public void Warning(Exception e, Object details = null)
        {
            AddToLog(e, e.Message, LogSeverity.Warning, details);
        }

        public void Warning(Exception e, String msg, Object details = null)
        {
            AddToLog(e, msg, LogSeverity.Warning, details);
        }

        public void Error(String msg, Object details = null)
        {
            AddToLog(null, msg, LogSeverity.Error, details);
        }

        public void Error(Exception e, Object details = null)
        {
            AddToLog(e, e.Message, LogSeverity.Error, details);
        }

        public void Error(Exception e, String msg, Object details = null)
        {
            AddToLog(e, msg, LogSeverity.Error, details);
        }

        private void AddToLog(Exception e, String msg, LogSeverity type, Object details)
        {
            if (!Enabled) { return; }

            // The entry is built outside the lock, and only the list append is serialised.
            var el = new LogEntry(msg, e, type, Logger.ExtractDetails(details));

            lock (_locker)
            {
                _log.Add(el);
            }

            // The handler is copied to a local first, so a subscriber removed after the null check
            // cannot cause a null invocation.
            var tmp = OnEntryAddedCallback;
            if (tmp != null) tmp(el);
        }

        private readonly List<LogEntry> _log = new List<LogEntry>();
    }
}
