/*
 * One shared Rx scheduler that runs work on the application's main synchronization context.
 */
using System.Reactive.Concurrency;
using Android.App;

namespace Seldavex.Mobile.Core
{
    public static class MainQueueScheduler
    {
        public static readonly IScheduler Instance = new SynchronizationContextScheduler(Application.SynchronizationContext);
    }
}
