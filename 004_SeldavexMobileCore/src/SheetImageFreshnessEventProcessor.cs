/*
 * Measures how fresh the cached sheet images are for the logged-in user. ProcessStreams reruns a
 * freshness check at each login and at each return to the foreground until logout.
 * CalculatePercentageInThreshold turns the image save times into two bucketed percentages for the
 * 4-hour and 8-hour thresholds. LogMetrics writes that pair to the debug log and to an analytics
 * event.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Seldavex.Mobile.Core
{

	public static class SheetImageFreshnessEventProcessor
	{
		private static readonly TimeSpan EarlyThreshold = TimeSpan.FromHours(4);
		private static readonly TimeSpan LaterThreshold = TimeSpan.FromHours(8);

		/// <summary>
		/// Takes a function that takes a server name, and a seldavex home username,
		/// and returns an observable of the last time the sheet image cache was saved for each sheet.
		/// </summary>
		/// <param name="cachedSheetImageFreshnessFunc"></param>
		/// <param name="streams"></param>
		/// <returns>An observable of 2 strings representing the percentage of images that are under 4 hours old and 8 hours old respectively</returns>
		public static IObservable<Tuple<string, string>> ProcessStreams(
			Func<string, string, IObservable<DateTimeOffset>> cachedSheetImageFreshnessFunc,
			IAnalyticEventStreams streams)
		{
			if (cachedSheetImageFreshnessFunc == null) throw new ArgumentNullException(nameof(cachedSheetImageFreshnessFunc));
			if (streams == null) throw new ArgumentNullException(nameof(streams));
			// Each login starts an inner stream that fires at once and then on each foreground
			// event until the next logout; Switch drops the previous inner stream when a newer
			// login arrives, so only the latest server and user are checked.
			return streams.Logins
				.Select(serverInfo => streams.AppEnteredForeground
					.StartWith(Unit.Default)
					.Select(_ => serverInfo)
					.TakeUntil(streams.Logouts))
				.Switch()
				.Select(serverInfo =>
				{
					// Item1 and Item2 of the login tuple become the function's two string
					// arguments; SelectMany then flattens the resulting percentage streams into
					// one.
					return CalculatePercentageInThreshold(cachedSheetImageFreshnessFunc(serverInfo.Item1, serverInfo.Item2));
				}).SelectMany(data => data);
		}

		/// <summary>
		/// Item1 is reported against the 4-hour threshold and Item2 against the 8-hour threshold,
		/// in both the debug text and the analytics keys.
		/// </summary>
		public static void LogMetrics(Tuple<string, string> data)
		{
			const string sourceForLogging = nameof(SheetImageFreshnessEventProcessor);
			const string logFormat = "Sheet Image Cache Freshness: {0}% under {1} hours old and {2}% under {3} hours old";
			Log.Debug(sourceForLogging, String.Format(logFormat, data.Item1, EarlyThreshold.TotalHours, data.Item2, LaterThreshold.TotalHours));
			Analytics.Instance.Track(Marker.SheetImageCacheFreshness, new Dictionary<string, string>
			{
				{ $"Percentage Under {EarlyThreshold.TotalHours} hours", data.Item1 },
				{ $"Percentage Under {LaterThreshold.TotalHours} hours", data.Item2 }
			});
		}

		/// <summary>
		/// Example: 7 images with 3 under 4 hours and 5 under 8 hours give 3/7*100 = 42.86,
		/// truncated to 42, and 71.43, truncated to 71; each value is then passed to
		/// Analytics.RoundUpToNearestBucket with 10. With no images the count is 0, the result is
		/// null and it is filtered out, so nothing is emitted.
		/// </summary>
		public static IObservable<Tuple<string, string>> CalculatePercentageInThreshold(IObservable<DateTimeOffset> imageUpdateTimes)
		{
			// Aggregate emits only when the timestamp stream completes, so a source that never
			// completes yields no percentages.
			return imageUpdateTimes.Select(date => DateTimeOffset.UtcNow.Subtract(date)) // Time Since samples
				.Aggregate(new
						{
							UnderEarlyThreshold = 0,
							UnderLaterThreshold = 0,
							TotalCount = 0
						},
					(aggregate, time) => new
					{
						UnderEarlyThreshold = aggregate.UnderEarlyThreshold + (time < EarlyThreshold ? 1 : 0),
						UnderLaterThreshold = aggregate.UnderLaterThreshold + (time < LaterThreshold ? 1 : 0),
						TotalCount = aggregate.TotalCount + 1
					}).Select(aggregate => aggregate.TotalCount == 0
					? null
					: Tuple.Create(Analytics.RoundUpToNearestBucket((decimal) (int) ((float) aggregate.UnderEarlyThreshold / (float) aggregate.TotalCount * 100), 10),
						Analytics.RoundUpToNearestBucket((decimal) (int) ((float) aggregate.UnderLaterThreshold / (float) aggregate.TotalCount * 100), 10)))
				.Where(percentages => percentages != null);
		}
	}
}
