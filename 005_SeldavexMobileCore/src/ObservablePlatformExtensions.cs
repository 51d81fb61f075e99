using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace Seldavex.Mobile.Core
{
    // This class provides utility extensions for IObservable.
    public static class ObservablePlatformExtensions
    {
        /// <summary>
        /// Converts the source sequence to notify on the main thread.
        /// </summary>
        /// <returns>The sequence notifying on the main thread.</returns>
        /// <param name="source">Source.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            // Subscribers receive notifications on the main-queue scheduler, which is required
            // before touching UI from a callback.
            return source.ObserveOn(MainQueueScheduler.Instance);
        }
    }
}
