/*
 * Forwards every call to Logger.Instance.Log, turning a component and a level into a log event.
 * LogEvent passes the caller's own event name and data; every other method tags the entry with
 * MessageEventName and passes the format string as event data along with its parameters, so any
 * formatting is done by the logger.
 */
using Seldavex.Mobile.Core.Logging;

namespace Seldavex.Mobile.Core
{
	public static class Log
	{
		public static void LogEvent(string componentId, LogLevel level, string eventName, object eventData, params object[] eventParams)
	    {
			Logger.Instance.Log(componentId, level, eventName, eventData, eventParams);
	    }

        /// <summary>
        /// Analytics entries go through the same logger at LogLevel.Analytics, so they also show up
        /// in the ordinary log.
        /// </summary>
        public static void Analytics(object component, string messageFormat, params object[] messageParams)
        {
			// Analytics -- used to record analytics that also apear in the log
            Logger.Instance.Log(component.GetType().Name, LogLevel.Analytics, MessageEventName, messageFormat, messageParams);
        }

        /// <summary>
        /// The component name is the runtime type's simple name, without its namespace, so a null
        /// component throws NullReferenceException before anything is logged.
        /// </summary>
        public static void Trace(object component, string messageFormat, params object[] messageParams)
        {
            Trace(component.GetType().Name, messageFormat, messageParams);
        }

        public static void Trace(string componentName, string messageFormat, params object[] messageParams)
        {
            Logger.Instance.Log(componentName, LogLevel.Trace, MessageEventName, messageFormat, messageParams);
        }

        /// <summary>
        /// The Trace and Debug object overloads route through their string overloads, so a change
        /// to what these levels log belongs there.
        /// </summary>
        public static void Debug(object component, string messageFormat, params object[] messageParams)
        {
            Debug(component.GetType().Name, messageFormat, messageParams);
        }

        public static void Debug(string componentName, string messageFormat, params object[] messageParams)
        {
            Logger.Instance.Log(componentName, LogLevel.Debug, MessageEventName, messageFormat, messageParams);
        }

        public static void Info(object component, string messageFormat, params object[] messageParams)
        {
            Logger.Instance.Log(component.GetType().Name, LogLevel.Info, MessageEventName, messageFormat, messageParams);
        }

        public static void Warn(object component, string messageFormat, params object[] messageParams)
        {
            Logger.Instance.Log(component.GetType().Name, LogLevel.Warn, MessageEventName, messageFormat, messageParams);
        }

        public static void Error(object component, string messageFormat, params object[] messageParams)
        {
            Logger.Instance.Log(component.GetType().Name, LogLevel.Error, MessageEventName, messageFormat, messageParams);
        }

        /// <summary>
        /// Takes the component name directly instead of deriving it from an instance's type.
        /// </summary>
        public static void Error(string component, string messageFormat, params object[] messageParams)
        {
            Logger.Instance.Log(component, LogLevel.Error, MessageEventName, messageFormat, messageParams);
        }

        public static void Fatal(object component, string messageFormat, params object[] messageParams)
        {
            Logger.Instance.Log(component.GetType().Name, LogLevel.Fatal, MessageEventName, messageFormat, messageParams);
        }

        /// <summary>
        /// Shared event name for all message-style entries; LogEvent is the only way to log under
        /// another name.
        /// </summary>
        public static readonly string MessageEventName = "msg";
    }
}
