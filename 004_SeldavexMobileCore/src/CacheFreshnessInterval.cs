/*
 * Maps cache freshness levels to the maximum age of a cached item, with a recent window
 * configurable in minutes.
 */
using System;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.Core
{
    public class CacheFreshnessInterval
    {
        public const int DefaultNowInterval = 1;
        public const int DefaultRecentInterval = 240;

        public int RecentInterval { get; }

        public CacheFreshnessInterval(int? recentIntervalInMin = null)
        {
            // Null or anything below 1 falls back to 240 minutes: 0 gives 240, while 30 stays 30.
            if (!recentIntervalInMin.HasValue || recentIntervalInMin < DefaultNowInterval)
                recentIntervalInMin = DefaultRecentInterval;

            RecentInterval = recentIntervalInMin.Value;
        }

        public TimeSpan ToTimeSpan(CacheFreshness cacheFreshness)
        {
            switch (cacheFreshness)
            {
                // Expired shares the recent window, Now and AlwaysRefresh allow 1 minute, and
                // unknown values throw.
                case CacheFreshness.Expired:
                case CacheFreshness.Recent:
                    return TimeSpan.FromMinutes(RecentInterval);

                case CacheFreshness.Now:
                case CacheFreshness.AlwaysRefresh:
                    return TimeSpan.FromMinutes(DefaultNowInterval);

                default:
                    throw new ArgumentOutOfRangeException(nameof(cacheFreshness), cacheFreshness, $"Unknown {nameof(CacheFreshness)} value - please add case in {nameof(SheetImageFetchingStrategy)}.{nameof(ToTimeSpan)}.");
            }
        }
    }
}
