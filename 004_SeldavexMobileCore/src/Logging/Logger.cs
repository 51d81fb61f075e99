/*
 * Routes log calls to appenders through a lazily created singleton. Log first checks the shared
 * Filters; an appender gets the event if any shared filter accepts it or any of its own filters
 * does. The LogEvent is built at most once per call, only when some appender matches, and that one
 * instance goes to every matching appender. Context fields come from a static environment set by
 * SetLogEnvironment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seldavex.Mobile.Core.Logging
{
    public sealed class Logger
    {
        private static readonly Lazy<Logger> instance = new Lazy<Logger> (() => new Logger ());

        private static ILogEnvironment logEnvironment = BasicLogEnvironment.Instance;

        public static Logger Instance { get { return instance.Value; } }

        public static void SetLogEnvironment (ILogEnvironment environment)
        {
            // Null restores the basic environment, so logEnvironment is never null.
            logEnvironment = environment ?? BasicLogEnvironment.Instance;
        }

        private Logger ()
        {
            this.Filters = new List<LogFilter> ();
            this.Appenders = new List<ILogAppender> ();
        }

        public ICollection<LogFilter> Filters { get; private set; }

        public ICollection<ILogAppender> Appenders { get; private set; }

        public void Log (string componentId, LogLevel level, string eventName, object eventData, params object[] eventParams)
        {
            LogEvent logEvent = null;

            // Any on an empty list is false, so with no shared filters only each appender's own
            // filters decide; this is evaluated once, before the loop.
            var matchesGeneralFilters = Filters.Any (filter => filter.Invoke (componentId, level, eventName));
            foreach (var logAppender in Appenders.Where (logAppender => matchesGeneralFilters || logAppender.Filters.Any (filter => filter.Invoke (componentId, level, eventName))))
            {
                if (logEvent == null)
                {
                    var eventObject = eventData;
                    // Formatting happens only when parameters are given and the data is a string:
                    // "Error {0}" with 42 becomes "Error 42"; other data is logged unchanged.
                    if (eventParams != null && eventParams.Length > 0)
                    {
                        var eventMessage = eventData as string;
                        if (eventMessage != null)
                        {
                            try
                            {
                                eventObject = string.Format (eventMessage, eventParams);
                            }
                            catch (Exception)
                            {
                                // On a bad format string a LoggerFailure error goes only to the
                                // first matching appender, and the unformatted message is still
                                // logged to all matching appenders.
                                logAppender.LogEvent (new LogEvent (logEnvironment, typeof (Logger).FullName, LogLevel.Error, "LoggerFailure", eventMessage));
                            }
                        }
                    }
                    logEvent = new LogEvent (logEnvironment, componentId, level, eventName, eventObject);
                }
                logAppender.LogEvent (logEvent);
            }
        }
    }

    internal sealed class BasicLogEnvironment : ILogEnvironment
    {
        private BasicLogEnvironment () { }

        public static BasicLogEnvironment Instance = new BasicLogEnvironment ();

        /// <summary>
        /// Managed thread id in hex: thread 26 gives "1A".
        /// </summary>
        public string ThreadId { get { return Environment.CurrentManagedThreadId.ToString ("X"); } }

        public int ProcessId { get { return 0; } }

        /// <summary>
        /// Fixed placeholder context values used when no environment is set.
        /// </summary>
        public string Site { get { return "-"; } }

        public string Username { get { return "-"; } }

        public string Session { get { return "-"; } }

        public string Request { get { return "-"; } }
    }
}
