/*
 * Wraps another server portal so that data requests failing with AuthenticationFailureException
 * are retried once, after a caller-supplied reauthentication delegate has run. Each wrapped call
 * runs on the thread pool and invokes the inner portal. On an authentication failure it awaits the
 * task from a shared TaskSynchronizer, always asked for key 0, and then invokes the inner portal
 * again. Concurrent failures and DeepLinkReauthenticate therefore wait on the same
 * reauthentication attempt rather than each starting their own. A successful retry raises a static
 * flag, shared by every instance, for about one second. Login, logout, enrollment and the other
 * credential members are forwarded unchanged, and they require the inner portal to implement
 * ICredentialsServerPortal.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http.VizPortal;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// An authenticated view of an underlying portal to a Seldavex Server.
    /// </summary>
    public class AuthenticatedServerPortal : IServerPortal, ICredentialsServerPortal, IDisposable
    {
        /// <summary>
        /// Boolean set to true when the app has authenticated, so that
        /// deep link authentication calls skip re-authentication.
        /// </summary>
        private static bool reauthenticatedRecently = false;
        /// <summary>
        /// Inner portal that every call is forwarded to; the credential members cast it to
        /// ICredentialsServerPortal, which throws InvalidCastException if it does not implement
        /// that interface.
        /// </summary>
        private readonly IServerPortal serverPortal;
        /// <summary>
        /// Delegate that performs the actual reauthentication against the inner portal; it runs
        /// only through the synchronizer, never directly from the request methods.
        /// </summary>
        private readonly Func<IServerPortal, CancellationToken, Task> reauthenticator;

        // Task synchronizer used to make sure that only one attempt at reauthenticating the
        // user occurs at a time. This also guarantees that a repeated call to
        // GetTask before the previously created task has completed will return the same task
        // object.
        private readonly TaskSynchronizer<int> authenticateTaskSynchronizer;
        /// <summary>
        /// Its token is handed to the synchronizer; disposing it, as Reauthenticate does when the
        /// delegate is cancelled, cancels that token.
        /// </summary>
        private readonly CancellationDisposable reauthenticationCancellation;

        /// <summary>
        /// Both arguments are required; the synchronizer is built last because its setup reads the
        /// token of the cancellation object created just before it.
        /// </summary>
        public AuthenticatedServerPortal(IServerPortal serverPortal, Func<IServerPortal, CancellationToken, Task> reauthenticator)
        {
            if (serverPortal == null)
            {
                throw new ArgumentNullException(nameof(serverPortal));
            }

            if (reauthenticator == null)
            {
                throw new ArgumentNullException(nameof(reauthenticator));
            }

            this.serverPortal = serverPortal;
            this.reauthenticator = reauthenticator;
            reauthenticationCancellation = new CancellationDisposable();
            authenticateTaskSynchronizer = new TaskSynchronizer<int>((comparison, cancellationToken) => Reauthenticate(comparison, cancellationToken), ComparePriority, reauthenticationCancellation.Token);
        }

        /// <summary>
        /// Task factory used by the synchronizer; the comparison value it receives is always 0 here
        /// and is not read.
        /// </summary>
        private async Task Reauthenticate(int comparison, CancellationToken token)
        {
            // Stops before calling the delegate if the token handed in is already cancelled.
            token.ThrowIfCancellationRequested();

            try
            {
                await reauthenticator(serverPortal, token);
            }
            catch (OperationCanceledException)
            {
                // A cancelled reauthentication also cancels the token owned by this portal, and
                // the exception is rethrown so that awaiting callers see the cancellation.
                reauthenticationCancellation.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Ordering function given to the synchronizer; returning 0 for every pair treats all keys
        /// alike.
        /// </summary>
        private static int ComparePriority(int x, int y) => 0;

        #region IServerPortal implementation

        /// <summary>
        /// Each request passes a lambda rather than an already started task, so the retry after
        /// reauthentication issues a fresh call to the inner portal with the same arguments and
        /// token.
        /// </summary>
        public Task<ItemPage<Workbook>> GetWorkbooks(Query query, int pageNumber, CancellationToken cancellationToken) =>
            TaskWithRetryForAuthFailures(() => serverPortal.GetWorkbooks(query, pageNumber, cancellationToken));

        public Task<ItemPage<Workbook>> GetFavoriteWorkbooks(Query query, int pageNumber, CancellationToken cancellationToken) =>
           TaskWithRetryForAuthFailures(() => serverPortal.GetFavoriteWorkbooks(query, pageNumber, cancellationToken));

        public Task<ItemPage<Workbook>> GetRecentWorkbooks(Query query, int pageNumber, CancellationToken cancellationToken) =>
           TaskWithRetryForAuthFailures(() => serverPortal.GetRecentWorkbooks(query, pageNumber, cancellationToken));

        public Task<ItemPage<Sheet>> GetSheets(Query query, int pageNumber, CancellationToken cancellationToken) =>
            TaskWithRetryForAuthFailures(() => serverPortal.GetSheets(query, pageNumber, cancellationToken));

        public Task<ItemPage<Sheet>> GetFavoriteSheets(Query query, int pageNumber, CancellationToken cancellationToken) =>
            TaskWithRetryForAuthFailures(() => serverPortal.GetFavoriteSheets(query, pageNumber, cancellationToken));

        public Task<ItemPage<Sheet>> GetRecentSheets(Query query, int pageNumber, CancellationToken cancellationToken) =>
            TaskWithRetryForAuthFailures(() => serverPortal.GetRecentSheets(query, pageNumber, cancellationToken));

        public Task<ItemPage<ISheetItem>> GetDetailedRecents(Query query, CancellationToken cancellationToken) =>
            TaskWithRetryForAuthFailures(() => serverPortal.GetDetailedRecents(query, cancellationToken));

        public Task MarkAsRecentlyViewed(ISheetItem sheetItem, System.Threading.CancellationToken cancellationToken) =>
            TaskWithRetryForAuthFailures(() => serverPortal.MarkAsRecentlyViewed(sheetItem, cancellationToken));

        public Task<IImage> GetSheetImage(string sheetIdentifier, int scaleFactor, int width, int height, TimeSpan maxAge, DateTimeOffset? lastModified, CancellationToken cancellationToken) =>
            TaskWithRetryForAuthFailures(() => serverPortal.GetSheetImage(sheetIdentifier, scaleFactor, width, height, maxAge, lastModified, cancellationToken));

        public Task<IImage> GetThumbnailImage(ISheetItem sheetItem, CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => serverPortal.GetThumbnailImage(sheetItem, cancellationToken));

        public Task<IFavoriteIdentifierList> GetFavoriteIdentifierList(CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => serverPortal.GetFavoriteIdentifierList(cancellationToken));

        public Task UpdateFavorite(ISheetItem sheetItem, bool isFavorite, CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => serverPortal.UpdateFavorite(sheetItem, isFavorite, cancellationToken));

        public Task<ItemPage<FieldValue>> GetFieldValues(SheetItemSet sheetItemSet, ResourceType resourceType, FieldIdentifier fieldIdentifier, Query countQuery, string labelMatchText, int pageNumber, CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => serverPortal.GetFieldValues(sheetItemSet, resourceType, fieldIdentifier, countQuery, labelMatchText, pageNumber, cancellationToken));

        public Task<Sheet> GetViewByPath(string path, CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => serverPortal.GetViewByPath(path, cancellationToken));

        public Task<ItemPage<Comment>> GetComments(ISheetItem sheetItem, int pageNumber, CommentsFilterClause clause, CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => serverPortal.GetComments(sheetItem, pageNumber, clause, cancellationToken));

        public Task<Comment> CreateComment(ISheetItem sheetItem, string text, string markupText, CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => serverPortal.CreateComment(sheetItem, text, markupText, cancellationToken));

        public Task DeleteComment(Comment comment, CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => serverPortal.DeleteComment(comment, cancellationToken));

        public Task<IImage> GetUserImage(User user, CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => serverPortal.GetUserImage(user, cancellationToken));

        public Task<ItemPage<User>> GetUsers(Query query, int pageNumber, CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => serverPortal.GetUsers(query, pageNumber, cancellationToken));

        public Task<ItemPage<Project>> GetProjects(Query query, int pageNumber, CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => serverPortal.GetProjects(query, pageNumber, cancellationToken));

        public Task<IImage> GetVizSnapshotImage(VizSnapshot vizSnapshot, ImageType imageType, CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => serverPortal.GetVizSnapshotImage(vizSnapshot, imageType, cancellationToken));

        /// <summary>
        /// Suspend, resume and dispose go straight to the inner portal, with no retry logic.
        /// </summary>
        public void SuspendRequests() =>
            serverPortal.SuspendRequests();

        public void ResumeRequests() =>
            serverPortal.ResumeRequests();

        public void Dispose() =>
            serverPortal.Dispose();

        #endregion //IServerPortal implementation

        #region ICredentialsServerPortal Implementation

        /// <summary>
        /// Site switching is the only credential call that goes through the authentication retry;
        /// the calls below are forwarded as they are, so their authentication failures reach the
        /// caller.
        /// </summary>
        public Task<object> SwitchSite(CancellationToken cancellationToken)
            => TaskWithRetryForAuthFailures(() => ((ICredentialsServerPortal)serverPortal).SwitchSite(cancellationToken));

        public Task<EnrollDeviceInfo> EnrollDevice(int width, int height, int pixelRation, CancellationToken cancellationToken)
            => ((ICredentialsServerPortal)serverPortal).EnrollDevice(width, height, pixelRation, cancellationToken);

        public Task<IEncryptionKey> GetPublicKey(CancellationToken cancellationToken)
            => ((ICredentialsServerPortal)serverPortal).GetPublicKey(cancellationToken);

        public Task<LoginResult> Login(string userName, byte[] encryptedPassword, string keyIdentifier, CancellationToken cancellationToken)
            => ((ICredentialsServerPortal)serverPortal).Login(userName, encryptedPassword, keyIdentifier, cancellationToken);

        public Task<LoginResult> SamlLogin(Uri authenticationUrl, bool urlDiffersFromOriginalHost, CancellationToken cancellationToken)
            => ((ICredentialsServerPortal)serverPortal).SamlLogin(authenticationUrl, urlDiffersFromOriginalHost, cancellationToken);

        public SamlUrlStatus SamlStatusForUrl(Uri requestUri)
            => ((ICredentialsServerPortal)serverPortal).SamlStatusForUrl(requestUri);

        public Task Logout(CancellationToken cancellationToken)
            => ((ICredentialsServerPortal)serverPortal).Logout(cancellationToken);

        public Task<SessionInfoResult> GetSessionInfo(CancellationToken cancellationToken) =>
            ((ICredentialsServerPortal)serverPortal).GetSessionInfo(cancellationToken);

        public Task<LoginResult> WindowsIntegratedLogin(Uri authenticationUrl, CancellationToken cancellationToken) =>
            ((ICredentialsServerPortal)serverPortal).WindowsIntegratedLogin(authenticationUrl, cancellationToken);

        public Uri KerberosLoginUri => ((ICredentialsServerPortal)serverPortal).KerberosLoginUri;

        public IServerPortalCapabilities Supports => ((ICredentialsServerPortal)serverPortal).Supports;

        public Uri SamlPreAuthenticationUrl => ((ICredentialsServerPortal)serverPortal).SamlPreAuthenticationUrl;

        #endregion //ICredentialsServerPortal Implementation

        /// <summary>
        /// Helps in deep-link scenario. When we navigate directly from push notification
        /// open request, we would need to authenticate since cookie may have expired. Authentication
        /// will run in background while we get data once authenticated. Authentication call will be
        /// duplicate since main page may also attempt to authenticate. That second call will be blocked
        /// till first one completes, and a dummy response will be returned for second call.
        /// </summary>
        public async Task DeepLinkReauthenticate(CancellationToken cancellationToken)
        {
            // Waits on the same shared reauthentication task that failed requests use; if one is
            // already running, this call joins it instead of starting another.
            await authenticateTaskSynchronizer.GetTask(0);
        }

        public static bool IsReauthenticatedRecently
        {
            get => reauthenticatedRecently;
            set => reauthenticatedRecently = false;
        }

        /// <summary>
        /// Raises the static flag and schedules a reset on a timer continuation about 1000 ms
        /// later; overlapping calls each schedule their own reset, so an earlier timer can clear
        /// the flag less than a second after a later retry.
        /// </summary>
        private void MarkReauthenticatedRecently()
        {
            reauthenticatedRecently = true;
            Task.Delay(1000).ContinueWith(_ => reauthenticatedRecently = false);
        }

        /// <summary>
        /// Runs the request on the thread pool. An AuthenticationFailureException triggers one
        /// reauthentication and one retry; any other exception, or a second authentication failure
        /// from the retry, faults the returned task.
        /// </summary>
        private Task TaskWithRetryForAuthFailures(Func<Task> taskFunction) =>
            Task.Run(async () =>
            {
                bool authenticationFailure = false;

                try
                {
                    await taskFunction();
                }
                catch (AuthenticationFailureException)
                {
                    authenticationFailure = true;
                }

                if (authenticationFailure)
                {
                    // Every concurrently failing request awaits this one task, so a burst of
                    // expired-session failures leads to a single reauthentication.
                    await authenticateTaskSynchronizer.GetTask(0);
                    await taskFunction();

                    // Reached only when both the reauthentication and the retry completed without
                    // throwing.
                    MarkReauthenticatedRecently();
                }
            });

        /// <summary>
        /// Same flow as the non-generic overload, but it returns the value from whichever call
        /// succeeded.
        /// </summary>
        private Task<T> TaskWithRetryForAuthFailures<T>(Func<Task<T>> taskFunction) =>
            Task.Run(async () =>
            {
                // The default value is never returned by itself: either the first call or the
                // retry assigns result, or the task faults.
                T result = default(T);
                bool authenticationFailure = false;

                try
                {
                    result = await taskFunction();
                }
                catch (AuthenticationFailureException)
                {
                    authenticationFailure = true;
                }

                if (authenticationFailure)
                {
                    await authenticateTaskSynchronizer.GetTask(0);
                    result = await taskFunction();

                    MarkReauthenticatedRecently();
                }

                return result;
            });
    }
}
