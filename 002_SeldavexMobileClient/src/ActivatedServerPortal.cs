/*
 * Wraps another server portal so that each data request first makes sure the wrapped portal's
 * SwitchSite has completed once. The data methods all route through CheckInitialize, which runs on
 * the thread pool, awaits EnsureInitialized and only then invokes the deferred call on the wrapped
 * portal. EnsureInitialized uses a one-slot semaphore and the isInitialized flag, both shared by
 * all callers, so concurrent first requests trigger a single SwitchSite while the rest wait for
 * it. The credential methods, SuspendRequests, ResumeRequests and Dispose forward directly without
 * that gate, and the credential calls expect the wrapped portal to also implement
 * ICredentialsServerPortal.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    public class ActivatedServerPortal : IServerPortal, ICredentialsServerPortal
    {
        /// <summary>
        /// The wrapped portal that receives every forwarded call; the constructor guarantees it is
        /// not null.
        /// </summary>
        readonly IServerPortal serverPortal;
        /// <summary>
        /// Initial count 1 and maximum 1, so at most one caller at a time runs the SwitchSite
        /// attempt inside EnsureInitialized.
        /// </summary>
        readonly SemaphoreSlim initializationLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Set once SwitchSite succeeds or reports the connection as already established; nothing
        /// resets it, so later calls skip the lock entirely.
        /// </summary>
        bool isInitialized;

        public ActivatedServerPortal(IServerPortal serverPortal)
        {
            // Rejecting null here means the forwarding members never need their own null check.
            if(serverPortal == null)
                throw new ArgumentNullException("serverPortal");
            isInitialized = false;
            this.serverPortal = serverPortal;
        }

        #region IServerPortal
        /// <summary>
        /// Each data method wraps the wrapped call in a lambda so it is not started until
        /// EnsureInitialized has finished; the same token also cancels the wait for the
        /// initialization lock.
        /// </summary>
        public Task<ItemPage<Workbook>> GetWorkbooks(Query query, int pageNumber, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetWorkbooks(query, pageNumber, cancellationToken), cancellationToken);
        public Task<ItemPage<Workbook>> GetFavoriteWorkbooks(Query query, int pageNumber, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetFavoriteWorkbooks(query, pageNumber, cancellationToken), cancellationToken);
        public Task<ItemPage<Workbook>> GetRecentWorkbooks(Query query, int pageNumber, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetRecentWorkbooks(query, pageNumber, cancellationToken), cancellationToken);

        public Task<ItemPage<Sheet>> GetSheets(Query query, int pageNumber, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetSheets(query, pageNumber, cancellationToken), cancellationToken);
        public Task<ItemPage<Sheet>> GetFavoriteSheets(Query query, int pageNumber, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetFavoriteSheets(query, pageNumber, cancellationToken), cancellationToken);
        public Task<ItemPage<Sheet>> GetRecentSheets(Query query, int pageNumber, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetRecentSheets(query, pageNumber, cancellationToken), cancellationToken);

        public Task<ItemPage<ISheetItem>> GetDetailedRecents(Query query, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetDetailedRecents(query, cancellationToken), cancellationToken);
        public Task MarkAsRecentlyViewed(ISheetItem sheetItem, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.MarkAsRecentlyViewed(sheetItem, cancellationToken), cancellationToken);

        public Task<IImage> GetSheetImage(string sheetIdentifier, int scaleFactor, int width, int height,  TimeSpan maxAge, DateTimeOffset? lastModified, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetSheetImage(sheetIdentifier, scaleFactor, width, height, maxAge, lastModified, cancellationToken), cancellationToken);
        public Task<IImage> GetThumbnailImage(ISheetItem sheetItem, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetThumbnailImage(sheetItem, cancellationToken), cancellationToken);

        public Task<IFavoriteIdentifierList> GetFavoriteIdentifierList(CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetFavoriteIdentifierList(cancellationToken), cancellationToken);
        public Task UpdateFavorite(ISheetItem sheetItem, bool isFavorite, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.UpdateFavorite(sheetItem, isFavorite, cancellationToken), cancellationToken);

        public Task<ItemPage<FieldValue>> GetFieldValues(SheetItemSet sheetItemSet, ResourceType resourceType, FieldIdentifier fieldIdentifier, Query countQuery, string labelMatchText, int pageNumber, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetFieldValues(sheetItemSet, resourceType, fieldIdentifier, countQuery, labelMatchText, pageNumber, cancellationToken), cancellationToken);
        public Task<Sheet> GetViewByPath(string path, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetViewByPath(path, cancellationToken), cancellationToken);

        public Task<ItemPage<Comment>> GetComments(ISheetItem sheetItem, int pageNumber, CommentsFilterClause clause, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetComments(sheetItem, pageNumber, clause, cancellationToken), cancellationToken);
        public Task<Comment> CreateComment(ISheetItem sheetItem, string text, string markupText, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.CreateComment(sheetItem, text, markupText, cancellationToken), cancellationToken);
        public Task DeleteComment(Comment comment, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.DeleteComment(comment, cancellationToken), cancellationToken);

        public Task<IImage> GetUserImage(User user, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetUserImage(user, cancellationToken), cancellationToken);
        public Task<ItemPage<User>> GetUsers(Query query, int pageNumber, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetUsers(query, pageNumber, cancellationToken), cancellationToken);
        public Task<ItemPage<Project>> GetProjects(Query query, int pageNumber, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetProjects(query, pageNumber, cancellationToken), cancellationToken);
        public Task<IImage> GetVizSnapshotImage(VizSnapshot vizSnapshot, ImageType imageType, CancellationToken cancellationToken) => CheckInitialize(() => serverPortal.GetVizSnapshotImage(vizSnapshot, imageType, cancellationToken), cancellationToken);

        /// <summary>
        /// These lifecycle calls bypass the initialization gate, so suspending, resuming or
        /// disposing never triggers a SwitchSite.
        /// </summary>
        public void SuspendRequests() => serverPortal.SuspendRequests();
        public void ResumeRequests() => serverPortal.ResumeRequests();
        public void Dispose() => serverPortal.Dispose();
        #endregion

        #region ICredentialsServerPortal
        public Task<object> SwitchSite(CancellationToken cancellationToken)
        {
            // Runs a no-op through CheckInitialize instead of forwarding: the first call performs
            // the wrapped portal's SwitchSite, and once initialized any later call completes with
            // null without contacting the wrapped portal.
            return CheckInitialize(() => Task.FromResult<object>(null), cancellationToken);
        }

        /// <summary>
        /// Credential operations are forwarded without waiting for initialization; each casts the
        /// wrapped portal, so one that does not implement ICredentialsServerPortal throws
        /// InvalidCastException here.
        /// </summary>
        public Task<EnrollDeviceInfo> EnrollDevice(int width, int height, int pixelRation, CancellationToken cancellationToken) => ((ICredentialsServerPortal)serverPortal).EnrollDevice(width, height, pixelRation, cancellationToken);
        public Task<IEncryptionKey> GetPublicKey(CancellationToken cancellationToken) => ((ICredentialsServerPortal)serverPortal).GetPublicKey(cancellationToken);
        public Task<LoginResult> Login(string userName, byte[] encryptedPassword, string keyIdentifier, CancellationToken cancellationToken) => ((ICredentialsServerPortal)serverPortal).Login(userName, encryptedPassword, keyIdentifier, cancellationToken);
        public Task<LoginResult> SamlLogin(Uri authenticationUrl, bool urlDiffersFromOriginalHost, CancellationToken cancellationToken) => ((ICredentialsServerPortal)serverPortal).SamlLogin(authenticationUrl, urlDiffersFromOriginalHost, cancellationToken);
        public SamlUrlStatus SamlStatusForUrl(Uri requestUri) => ((ICredentialsServerPortal)serverPortal).SamlStatusForUrl(requestUri);
        public Task Logout(CancellationToken cancellationToken) => ((ICredentialsServerPortal)serverPortal).Logout(cancellationToken);
        public Task<Http.VizPortal.SessionInfoResult> GetSessionInfo(CancellationToken cancellationToken) => ((ICredentialsServerPortal)serverPortal).GetSessionInfo(cancellationToken);
        public Task<LoginResult> WindowsIntegratedLogin(Uri authenticationUrl, CancellationToken cancellationToken) => ((ICredentialsServerPortal)serverPortal).WindowsIntegratedLogin(authenticationUrl, cancellationToken);
        public Uri KerberosLoginUri => ((ICredentialsServerPortal)serverPortal).KerberosLoginUri;
        public IServerPortalCapabilities Supports => ((ICredentialsServerPortal)serverPortal).Supports;
        public Uri SamlPreAuthenticationUrl => ((ICredentialsServerPortal)serverPortal).SamlPreAuthenticationUrl;
        /// <summary>
        /// Called through IServerPortal directly, without the cast and without the initialization
        /// gate.
        /// </summary>
        public Task DeepLinkReauthenticate(CancellationToken cancellationToken) => serverPortal.DeepLinkReauthenticate(cancellationToken);
        #endregion

        #region SwitchSite Initialization

        private async Task EnsureInitialized(CancellationToken cancellationToken)
        {
            // Fast path: once initialized, callers return without touching the semaphore.
            if (!isInitialized)
            {
                // If the token is cancelled while waiting, WaitAsync throws before the try block,
                // so the finally does not release a slot that was never taken.
                await initializationLock.WaitAsync(cancellationToken);
                try
                {
                    // Checked again under the lock because another caller may have completed
                    // SwitchSite while this one was waiting.
                    if (!isInitialized)
                    {
                        // Any other exception from SwitchSite leaves isInitialized false and
                        // propagates to the caller, so the next request retries the switch.
                        await ((ICredentialsServerPortal)serverPortal).SwitchSite(cancellationToken).ConfigureAwait(false);
                        isInitialized = true;
                    }
                }
                catch (ClientConnectionAlreadyEstablishedException)
                {
                    // An already established connection counts as initialized, so this exception
                    // is swallowed and later requests proceed normally.
                    isInitialized = true;
                }
                finally
                {
                    // Released on every path, including failures, so a failed SwitchSite does not
                    // block later callers.
                    initializationLock.Release();
                }
            }
        }

        /// <summary>Calls `EnsureInitialized` before running a function.</summary>
        private Task CheckInitialize(Func<Task> taskFunction, CancellationToken cancellationToken) => Task.Run(async () =>
        {
            // Initialization completes or throws before taskFunction is invoked, so after a failed
            // SwitchSite the wrapped method is never called.
            await EnsureInitialized(cancellationToken);
            await taskFunction().ConfigureAwait(false);
        });

        /// <summary>Calls `EnsureInitialized` before running a function.</summary>
        private Task<T> CheckInitialize<T>(Func<Task<T>> taskFunction, CancellationToken cancellationToken) => Task.Run(async () =>
        {
            await EnsureInitialized(cancellationToken);
            // The wrapped call's result is returned unchanged, and its exceptions, like those from
            // initialization, surface through the returned task.
            return await taskFunction();
        });

        #endregion
    }
}
