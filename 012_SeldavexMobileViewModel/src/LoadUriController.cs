/*
 * Buffers and runs deep links. LoadUriSafe waits until Start has been called, then LoadUri parses
 * the Uri through the injected parser and schedules the resulting job on the thread pool. Before
 * running, the job is checked against the current sign-in for server and site. Rejected links
 * publish a cancel message with a localized reason, while accepted ones run under a progress view.
 * Each new link cancels the token of the previous one, outcomes go to analytics, and a static flag
 * shared by all instances tracks whether deep linking is in progress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// Handles buffering uris received until the controller is started,
    /// as well as allowing for parsing new onjects.
    /// </summary>
    public class LoadUriController
    {
        private readonly ILoadViewJobUrlParser loadViewParser;
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Static, so every controller instance shares the in-progress state.
        /// </summary>
        private static bool isDeepLinkingInProgress = false;
        private ICommandHandler<DeepLinkCommand> deepLinkHandler;
        private Func<IViewTransitionContext> getTransitionContextFunc;
        private Func<DeepLinkingDependency> getDeepLinkingDependencyFunc;

        public static bool IsDeepLinkingInProgress
        {
            get
            {
                return isDeepLinkingInProgress;
            }

            // Every assignment of false publishes DeepLinkingErrorComplete, even when the flag was
            // already false; assigning true publishes nothing.
            set
            {
                isDeepLinkingInProgress = value;
                if (isDeepLinkingInProgress == false)
                {
                    MessageManager.Singleton.Publish(new DeepLinkingErrorComplete());
                }
            }
        }

        /// <summary>
        /// Completed by Start. LoadUriSafe awaits it, so links that arrive earlier wait here rather
        /// than being lost.
        /// </summary>
        private readonly TaskCompletionSource<Unit> startControllerTask = new TaskCompletionSource<Unit>();

        public LoadUriController(
            ILoadViewJobUrlParser loadViewParser, 
            ICommandHandler<DeepLinkCommand> commandHandler,
            Func<IViewTransitionContext> getUIContextFunc,
            Func<DeepLinkingDependency> getDeepLinkingFunc)
        {
            if (loadViewParser == null)
            {
                throw new ArgumentNullException(nameof(loadViewParser));
            }

            if (commandHandler == null)
            {
                throw new ArgumentNullException(nameof(commandHandler));
            }

            if (getUIContextFunc == null)
            {
                throw new ArgumentNullException(nameof(getUIContextFunc));
            }

            if (getDeepLinkingFunc == null)
            {
                throw new ArgumentNullException(nameof(getDeepLinkingFunc));
            }

            this.loadViewParser = loadViewParser;
            this.deepLinkHandler = commandHandler;
            this.getTransitionContextFunc = getUIContextFunc;
			this.getDeepLinkingDependencyFunc = getDeepLinkingFunc;
        }

        public void Start()
        {
            Log.Debug(this, "Starting the load uri controller. It can now load uris.");
            // TrySetResult makes repeated calls to Start harmless.
            this.startControllerTask.TrySetResult(Unit.Default);
        }
        
        /// <summary>
        /// Processes the specified Uri, altering the state of the app based
        /// on the information in the Uri.
        /// </summary>
        /// <param name='uri'>
        /// The Uri to process.
        /// </param>
		public bool LoadUri(Uri uri)
		{
            ILoadViewJob loadViewJob;
            // Returns false only for a parse failure, after clearing the in-progress flag. True
            // means the job was scheduled, not that the view loaded. Exceptions other than
            // FormatException propagate to the caller.
            try
            {
                loadViewJob = this.loadViewParser.TryParse(uri);
            }
            catch (FormatException e)
            {
                IsDeepLinkingInProgress = false;
                Log.Error(this, $"Could not parse inbound uri: {e.Message}");
                LogFailureAnalytic("Parse failure : " + e.Message);
                return false;
            }
            this.ScheduleJob(loadViewJob);
			return true;
        }
        
		public async Task<bool> LoadUriSafe(Uri uri)
		{
			// This prevents a race condition on first open
            // where we publish a uri to load before we have
            // a consumer of the message queue.
			await this.startControllerTask.Task.ConfigureAwait(false);
            // After ConfigureAwait(false) this may continue on a thread-pool thread rather than
            // the caller's context.
            return this.LoadUri(uri);
        }

        private void ScheduleJob(ILoadViewJob loadViewJob)
        {
            // Cancelling the previous source lets a newer link supersede an older one that has not
            // yet passed its cancellation checks.
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = new CancellationTokenSource();
            Task.Run(async () =>
            {
                try
                {
                    // The dependency is read once, and the same value is used for both the check
                    // and the run, so the job runs with the sign-in it was validated against.
                    var lastDependency = this.getDeepLinkingDependencyFunc();
                    var shouldContinueDeepLinkResult = this.ShouldContinueDeepLinking(lastDependency, loadViewJob);
                    if (shouldContinueDeepLinkResult.ShouldContinueDeepLink)
                    {
                        await RunJob(loadViewJob, this.cancellationTokenSource.Token, this.deepLinkHandler, this.getTransitionContextFunc(), lastDependency);
                    }
                    else
                    {
                        // Logs and analytics get the non-localized reason, while the published
                        // message carries the localized one for the user.
                        Log.Error(this, "Deep link will not continue for reason : {0}", shouldContinueDeepLinkResult.NonLocalizedReason);
                        LogFailureAnalytic(shouldContinueDeepLinkResult.NonLocalizedReason);
                        MessageManager.Singleton.Publish(new DeepLinkingCancelMessage(shouldContinueDeepLinkResult.Reason));
                    }
                }
                catch (Exception)
                {
                    // Any failure resets the in-progress flag before rethrowing, which faults the
                    // scheduled task.
                    IsDeepLinkingInProgress = false;
                    throw;
                }
            }, this.cancellationTokenSource.Token);
        }

        /// <summary>
        /// Checks run in this order: public-server link (rejected even when nobody is signed in),
        /// no sign-in, server mismatch, site mismatch. For an online server the host must equal
        /// ServerUri.Host exactly or be the fixed online host name. Otherwise it is compared with
        /// the server's display name ignoring case, so display name "Reports" accepts host
        /// "reports". Site identifiers also compare ignoring case, and two null identifiers count
        /// as equal.
        /// </summary>
        private ShouldContinueDeepLinkResult ShouldContinueDeepLinking(DeepLinkingDependency deepLinkingDependency, ILoadViewJob job)
        {
            if (job != null && UriUtil.IsSeldavexPublicServer(job.ServerHostname))
            {
                return new ShouldContinueDeepLinkResult(false, "Seldavex Public is not supported", Strings.DeepLinkPublicNotSupportedError);
            }
            if (deepLinkingDependency == null)
            {
                return new ShouldContinueDeepLinkResult(false, "User is not signed in", Strings.DeepLinkNotSignedInError);
            }
            if (deepLinkingDependency.ServerUri.IsOnline)
            {
                if (!job.ServerHostname.Equals(deepLinkingDependency.ServerUri.Host)
                    && !job.ServerHostname.Equals("online.seldavex.com"))
                {
                    return new ShouldContinueDeepLinkResult(false, "Signed into different server", Strings.DeepLinkSignedIntoDifferentServerError);
                }
            }
            else if (!string.Equals(deepLinkingDependency.ServerUri.ServerDisplayName, job.ServerHostname, StringComparison.OrdinalIgnoreCase))
            {
                return new ShouldContinueDeepLinkResult(false, "Signed into different server", Strings.DeepLinkSignedIntoDifferentServerError);
            }
            if (!string.Equals(deepLinkingDependency.SiteIdentifier, job.SiteIdentifier, StringComparison.OrdinalIgnoreCase))
            {
                return new ShouldContinueDeepLinkResult(false, "Signed into different site", Strings.DeepLinkSignedIntoDifferentSiteError);
            }
            return new ShouldContinueDeepLinkResult(true, string.Empty, string.Empty);
        }
        
        /// <summary>
        /// Shows the progress view first and dismisses it in finally, so it is dismissed on
        /// success, on cancellation and on any other exception. Cancellation is checked once before
        /// the job starts and is recorded as a failure; other exceptions propagate after the
        /// dismissal.
        /// </summary>
        private static async Task RunJob(ILoadViewJob loadViewJob, CancellationToken cancellationToken, ICommandHandler<DeepLinkCommand> commandHandler, IViewTransitionContext transitionContext, DeepLinkingDependency deepLinkingDependency)
        {
            try
            {
				MessageManager.Singleton.Publish(new ShowProgressViewMessage());
                cancellationToken.ThrowIfCancellationRequested();
                await loadViewJob.Run(deepLinkingDependency, cancellationToken, commandHandler, transitionContext).ConfigureAwait(false);
                Analytics.Instance.Track(Marker.DeepLinking, "Result", "Success");
                return;
            }
            catch (OperationCanceledException)
            {
                LogFailureAnalytic("Deep Link was canceled");
                Log.Debug(nameof(LoadUriController), "Job canceled");
            }
            finally
            {
                Log.Debug(nameof(LoadUriController), "Finished Processing Uri");
                MessageManager.Singleton.Publish(new DismissProgressViewMessage());
            }
        }
        
        /// <summary>
        /// Records two analytics events per failure: the result and the reason text.
        /// </summary>
        private static void LogFailureAnalytic(string reason)
        {
            Analytics.Instance.Track(Marker.DeepLinking, "Result", "Failure");
            Analytics.Instance.Track(Marker.DeepLinking, "FailureReason", reason);
        }
    }

    /// <summary>
    /// Marker messages with no data; subscribers react to the message type alone.
    /// </summary>
    public sealed class ShowProgressViewMessage
    {
    }

    public sealed class DismissProgressViewMessage
    {
    }

    public sealed class DeepLinkingErrorComplete
    {
    }

    /// <summary>
    /// Carries the localized reason for display to the user.
    /// </summary>
    public sealed class DeepLinkingCancelMessage
    {
        public string Reason { get; }

        public DeepLinkingCancelMessage(string reason)
        {
            Reason = reason;
        }
    }

    /// <summary>
    /// Gives the tuple items names: Item1 says whether to continue, Item2 is a non-localized reason
    /// for logs and analytics, and Item3 is a localized reason for display. Both reasons are empty
    /// strings on success.
    /// </summary>
    public sealed class ShouldContinueDeepLinkResult : Tuple<bool, string, string>
    {
        public bool ShouldContinueDeepLink => this.Item1;
        public string NonLocalizedReason => this.Item2;
        public string Reason => this.Item3;

        public ShouldContinueDeepLinkResult(bool continueDeepLink, string nonlocalizedReason, string reason) : base(
            continueDeepLink, nonlocalizedReason, reason)
        {
        }
    }
}
