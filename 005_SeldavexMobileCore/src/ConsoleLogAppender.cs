/*
 * Writes each log event to the console. It uses the event data's text form when a debugger is
 * attached and the JSON form otherwise. One shared instance is built lazily on first use.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Seldavex.Mobile.Core.Logging;
using System;

namespace Seldavex.Mobile.Core
{
    public sealed class ConsoleLogAppender : ILogAppender
    {
        readonly List<LogFilter> filters = new List<LogFilter>();

        public static ConsoleLogAppender Instance { get { return instance.Value; } }

        /// <summary>
        /// Lazy's default mode creates the instance only once, even under concurrent first access.
        /// </summary>
        static readonly Lazy<ConsoleLogAppender> instance = new Lazy<ConsoleLogAppender>(() => new ConsoleLogAppender());

        public ConsoleLogAppender ()
        {
        }

        public ICollection<LogFilter> Filters
        {
            get { return filters; }
        }

        public void LogEvent(LogEvent logEvent)
        {
            var eventText = Debugger.IsAttached ? logEvent.EventData.ToString() : logEvent.AsJson;
            Console.WriteLine(eventText);
        }
    }
}
