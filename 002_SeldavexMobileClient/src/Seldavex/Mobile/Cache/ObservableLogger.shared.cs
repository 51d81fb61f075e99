/*
 * Logs each value, error message and completion of an observable through one static logger
 * delegate, which discards all text until SetLogger installs another and ResetLogger restores the
 * no-op.
 */
using System;
using System.Globalization;
using System.Reactive.Linq;

namespace Seldavex.Mobile.Cache
{
	public static class ObservableLogger
	{
		private static readonly Action<string> DefaultLogger = s => {};

		private static Action<string> logger = DefaultLogger;

		public static void SetLogger(Action<string> logger)
		{
			if (logger == null)
			{
				throw new ArgumentNullException(nameof(logger));
			}

			ObservableLogger.logger = logger;
		}

		public static void ResetLogger()
		{
			logger = DefaultLogger;
		}

		private static void LogValue<T>(string logPrefix, T value)
		{
			var logString = string.Format(CultureInfo.InvariantCulture, "{0} {1}", logPrefix, value);
			logger(logString);
		}

		public static IObservable<TSource> Log<TSource>(this IObservable<TSource> source, string logPrefix)
		{
			// LogValue reads the static logger on every event, so a later SetLogger also affects
			// subscriptions made earlier; an error is logged as prefix plus "*ERROR*" and then its
			// message, e.g. "net*ERROR* timeout".
			return source.Do(x => LogValue(logPrefix, x),
			                 ex => LogValue(logPrefix + "*ERROR*", ex.Message),
			                 () => LogValue(logPrefix, "<COMPLETED>"));
		}
	}
}
