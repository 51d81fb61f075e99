/*
 * Contracts the logger relies on: an environment whose fields LogEvent copies into each record, a
 * filter that accepts an event by returning true, and an appender with its own filters.
 */
using System.Collections.Generic;

namespace Seldavex.Mobile.Core.Logging
{
    public interface ILogEnvironment
    {
        string ThreadId { get; }
        int ProcessId { get; }
        string Site { get; }
        string Username { get; }
        string Session { get; }
        string Request { get; }
    }

    public delegate bool LogFilter (string componentId, LogLevel level, string eventName);

    public interface ILogAppender
    {
        ICollection<LogFilter> Filters { get; }

        void LogEvent (LogEvent logEvent);
    }
}
