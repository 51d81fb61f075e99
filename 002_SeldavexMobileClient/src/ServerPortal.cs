/*
 * Gives callers one asynchronous method per server operation, turning each call into a request
 * message handed to the client session, whose SendRequest task is returned or awaited. The session
 * does the transport and produces the typed result. The portal itself only packs arguments,
 * records analytics for favorites and logout, and unwraps session info. Suspend, resume and
 * dispose forward straight to the session, so disposing the portal ends the session it was given.
 * SAML and Kerberos details come from constructor arguments and exist only when the four-argument
 * constructor was used.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Client.Http.VizPortal;
using System.Diagnostics.CodeAnalysis;

namespace Seldavex.Mobile.Client
{
    //
    // A portal to a single Seldavex Server instance for an authenticated Seldavex user (assuming the session ticket wasn't revoked
    // for some other reason while the portal was still active).  Each site has its own portal instances.
    //
    public sealed class ServerPortal : IServerPortal, ICredentialsServerPortal, IDisposable
    {
        /// <summary>
        /// The session is owned here: Dispose disposes it, so it must not be used after this portal
        /// is disposed.
        /// </summary>
        private readonly IClientSession clientSession; // by composition
        private readonly IServerPortalCapabilities capabilities;
        private readonly SamlAuthenticationInfo samlInfo;
        private readonly System.Uri kerberosLoginUri;

        /// <summary>
        /// kerberosLoginUri is the only argument allowed to be null; KerberosLoginUri returns it
        /// unchanged.
        /// </summary>
        public ServerPortal(IClientSession clientSession, IServerPortalCapabilities capabilities, SamlAuthenticationInfo samlInfo, System.Uri kerberosLoginUri)
        {
            if (clientSession == null)
                throw new ArgumentNullException(nameof(clientSession));
            if (capabilities == null)
                throw new ArgumentNullException(nameof(capabilities));
            if (samlInfo == null)
                throw new ArgumentNullException(nameof(samlInfo));

            this.clientSession = clientSession;
            this.capabilities = capabilities;
            this.samlInfo = samlInfo;
            this.kerberosLoginUri = kerberosLoginUri;

            // We deliberately wait to connect to the server until the login phase, so that consumers have a chance to get
            // solicited SSL notifications in proper sequence, and to simplify the logic of CurrentSession vs. Pending.
        }


        /// <summary>
        /// Leaves samlInfo and kerberosLoginUri null. SamlStatusForUrl and SamlPreAuthenticationUrl
        /// therefore need an instance built with the other constructor, and KerberosLoginUri
        /// returns null.
        /// </summary>
        public ServerPortal(IClientSession clientSession, IServerPortalCapabilities capabilities)
        {
            if (clientSession == null)
                throw new ArgumentNullException(nameof(clientSession));
            if (capabilities == null)
                throw new ArgumentNullException(nameof(capabilities));
            this.clientSession = clientSession;
            this.capabilities = capabilities;
        }

        /// <summary>
        /// Pausing and resuming are delegated to the session; this class tracks no suspended state
        /// of its own.
        /// </summary>
        public void SuspendRequests()
        {
            clientSession.SuspendSession();
        }

        public void ResumeRequests()
        {
            clientSession.ResumeSession();
        }

        public void Dispose()
        {
            clientSession.Dispose();
        }

        public IServerPortalCapabilities Supports
        {
            get { return capabilities; }
        }

        /// <summary>
        /// This method is not async, so a pageNumber below 1, such as 0, makes the
        /// WorkbooksRequestMessage constructor throw ArgumentOutOfRangeException directly to the
        /// caller instead of inside the returned task.
        /// </summary>
        public Task<ItemPage<Workbook>> GetWorkbooks(Query query, int pageNumber, CancellationToken cancellationToken)
        {
            WorkbooksRequestMessage message = new WorkbooksRequestMessage(pageNumber, SheetItemSet.All, query);
            return clientSession.SendRequest<ItemPage<Workbook>>(message, cancellationToken);
        }

        /// <summary>
        /// Because this method is async, the same out-of-range pageNumber surfaces as a faulted
        /// task rather than a synchronous throw.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower", Justification = "We always want this to happen in invariant US English")]
        public async Task<ItemPage<Workbook>> GetFavoriteWorkbooks(Query query, int pageNumber, CancellationToken cancellationToken)
        {
            WorkbooksRequestMessage message = new WorkbooksRequestMessage(pageNumber, SheetItemSet.Favorites, query);
            var result = await clientSession.SendRequest<ItemPage<Workbook>>(message, cancellationToken).ConfigureAwait(false);

            // Analytics records the favorites total only for an unfiltered first page. With a null
            // query, query?.HasFilters is null and null == false is false, so nothing is tracked.
            // With HasFilters false on page 1, TotalCount is sent. Page 2 or a filtered query
            // sends nothing.
            if (pageNumber == 1) //just track the first page
            {
                if (query?.HasFilters == false) //only reported the total amount when no filter is applied
                {
                    // If SendRequest faults, the await rethrows before this point, so failed
                    // requests are never counted.
                    Analytics.Instance.Track(Marker.FavoriteWorkBooks, "Count", result.TotalCount.ToString());
                }
            }
            
            return result;
        }

        /// <summary>
        /// Recents use the same workbooks message with SheetItemSet.Recents and, unlike favorites,
        /// send no analytics.
        /// </summary>
        public async Task<ItemPage<Workbook>> GetRecentWorkbooks(Query query, int pageNumber, CancellationToken cancellationToken)
        {
            WorkbooksRequestMessage message = new WorkbooksRequestMessage(pageNumber, SheetItemSet.Recents, query);
            return await clientSession.SendRequest<ItemPage<Workbook>>(message, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Sheets use ViewsRequestMessage, which applies the same rule that page numbers start at
        /// 1.
        /// </summary>
        public async Task<ItemPage<Sheet>> GetSheets(Query query, int pageNumber, CancellationToken cancellationToken)
        {
            ViewsRequestMessage message = new ViewsRequestMessage(pageNumber, SheetItemSet.All, query);
            return (await clientSession.SendRequest<ItemPage<Sheet>>(message, cancellationToken).ConfigureAwait(false));
        }

        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower", Justification = "We always want this to happen in invariant US English")]
        public async Task<ItemPage<Sheet>> GetFavoriteSheets(Query query, int pageNumber, CancellationToken cancellationToken)
        {
            ViewsRequestMessage message = new ViewsRequestMessage(pageNumber, SheetItemSet.Favorites, query);
            var result = await clientSession.SendRequest<ItemPage<Sheet>>(message, cancellationToken);

            // Same tracking rule as GetFavoriteWorkbooks, under the worksheet marker.
            if (pageNumber == 1) //just track the first page
            {
                if (query?.HasFilters == false) //only reported the total amount when no filter is applied
                {
                    Analytics.Instance.Track(Marker.FavoriteWorkSheets, "Count", result.TotalCount.ToString());
                }
            }
            
            return result;
        }

        public async Task<ItemPage<Sheet>> GetRecentSheets(Query query, int pageNumber, CancellationToken cancellationToken)
        {
            ViewsRequestMessage message = new ViewsRequestMessage(pageNumber, SheetItemSet.Recents, query);
            return await clientSession.SendRequest<ItemPage<Sheet>>(message, cancellationToken);
        }

        /// <summary>
        /// This message carries only the query, with no page number, unlike the other listing
        /// calls.
        /// </summary>
        public async Task<ItemPage<ISheetItem>> GetDetailedRecents(Query query, CancellationToken cancellationToken)
        {
            var message = new DetailedRecentsRequestMessage(query);
            return await clientSession.SendRequest<ItemPage<ISheetItem>>(message, cancellationToken);
        }

        /// <summary>
        /// The constructor's argument order differs from this signature: pageNumber moves to third
        /// place and resourceType to last, so keep them matched when editing.
        /// </summary>
        public async Task<ItemPage<FieldValue>> GetFieldValues(SheetItemSet sheetItemSet, ResourceType resourceType, FieldIdentifier fieldIdentifier, Query countQuery, string labelMatchText, int pageNumber, CancellationToken cancellationToken)
        {
            var message = new FieldValuesRequestMessage(sheetItemSet, fieldIdentifier, pageNumber, countQuery, labelMatchText, resourceType);
            return await clientSession.SendRequest<ItemPage<FieldValue>>(message, cancellationToken);
        }

        /// <summary>
        /// One shared message instance serves every public key request, which works because the
        /// message carries no data.
        /// </summary>
        public Task<IEncryptionKey> GetPublicKey(CancellationToken cancellationToken)
        {
            return clientSession.SendRequest<IEncryptionKey>(PublicKeyRequestMessage.Singleton, cancellationToken);
        }

        /// <summary>
        /// The method is not async, so a null userName, encryptedPassword or keyIdentifier makes
        /// the message constructor throw ArgumentNullException before any request is made.
        /// </summary>
        public Task<LoginResult> Login(string userName, byte[] encryptedPassword, string keyIdentifier, CancellationToken cancellationToken)
        {
            LoginRequestMessage message = new LoginRequestMessage(userName, encryptedPassword, keyIdentifier);
            return clientSession.SendRequest<LoginResult>(message, cancellationToken);
        }

        public Task Logout(CancellationToken cancellationToken)
        {
            // Tracking happens synchronously before the request is sent, so a logout is recorded
            // even when the request later fails or is cancelled.
            Analytics.Instance.Track(Marker.Logout);
            return clientSession.SendRequest<object>(LogoutRequestMessage.Singleton, cancellationToken);
        }

        public async Task<Seldavex.Mobile.Client.Http.VizPortal.SessionInfoResult> GetSessionInfo(CancellationToken cancellationToken)
        {
            // The session yields a response wrapper; only its Result part is handed to the caller.
            var result = await clientSession.SendRequest<SessionInfoResponse>(new SessionInfoRequestMessage(), cancellationToken);
            return result.Result;
        }

        public Task<LoginResult> SamlLogin(Uri authenticationUrl, bool urlDiffersFromOriginalHost, CancellationToken cancellationToken)
        {
            SamlLoginRequestMessage message = new SamlLoginRequestMessage(authenticationUrl, urlDiffersFromOriginalHost);
            return clientSession.SendRequest<LoginResult>(message, cancellationToken);
        }

        /// <summary>
        /// Reads samlInfo, which is set only by the four-argument constructor.
        /// </summary>
        public SamlUrlStatus SamlStatusForUrl(Uri requestUri)
        {
            return samlInfo.SamlStatusForUrl(requestUri);
        }

        public Uri SamlPreAuthenticationUrl
        {
            get
            {
                return samlInfo.AuthenticationUrl;
            }
        }

        public Task<LoginResult> WindowsIntegratedLogin(Uri authenticationUrl, CancellationToken cancellationToken)
        {
            WindowsIntegratedLoginRequestMessage message = new WindowsIntegratedLoginRequestMessage(authenticationUrl);
            return clientSession.SendRequest<LoginResult>(message, cancellationToken);
        }

        public System.Uri KerberosLoginUri
        {
            get
            {
                return kerberosLoginUri;
            }
        }

        /// <summary>
        /// The shared SwitchSiteMessage carries no data; the untyped result from the session is
        /// passed back as is.
        /// </summary>
        public Task<object> SwitchSite(CancellationToken cancellationToken)
        {
            return clientSession.SendRequest<object>(SwitchSiteMessage.Singleton, cancellationToken);
        }

        /// <summary>
        /// All six values are copied into the message. Only a null sheetIdentifier is rejected, and
        /// it throws synchronously because this method is not async.
        /// </summary>
        public Task<IImage> GetSheetImage(string sheetIdentifier, int scaleFactor, int width, int height, TimeSpan maxAge, DateTimeOffset? lastModified, CancellationToken cancellationToken)
        {
            SheetImageRequestMessage message = new SheetImageRequestMessage(sheetIdentifier, scaleFactor, width, height, maxAge, lastModified);
            return clientSession.SendRequest<IImage>(message, cancellationToken);
        }

        public Task<IImage> GetThumbnailImage(ISheetItem sheetItem, CancellationToken cancellationToken)
        {
            ThumbnailImageRequestMessage message = new ThumbnailImageRequestMessage(sheetItem);
            return clientSession.SendRequest<IImage>(message, cancellationToken);
        }

        public Task<IFavoriteIdentifierList> GetFavoriteIdentifierList(CancellationToken cancellationToken)
        {
            FavoriteIdentifierListRequestMessage message = FavoriteIdentifierListRequestMessage.Singleton;
            return clientSession.SendRequest<IFavoriteIdentifierList>(message, cancellationToken);
        }

        /// <summary>
        /// Updates, marks and deletes ask the session for object but return a plain Task, so
        /// callers see only completion or failure.
        /// </summary>
        public Task UpdateFavorite(ISheetItem sheetItem, bool isFavorite, CancellationToken cancellationToken)
        {
            UpdateFavoriteRequestMessage message = new UpdateFavoriteRequestMessage(sheetItem, isFavorite);
            return clientSession.SendRequest<object>(message, cancellationToken);
        }

        public Task MarkAsRecentlyViewed(ISheetItem sheetItem, CancellationToken cancellationToken)
        {
            MarkAsRecentRequestMessage message = new MarkAsRecentRequestMessage(sheetItem);
            return clientSession.SendRequest<object>(message, cancellationToken);
        }

        public Task<EnrollDeviceInfo> EnrollDevice(int width, int height, int pixelRatio, CancellationToken cancellationToken)
        {
            EnrollDeviceRequestMessage message = new EnrollDeviceRequestMessage(width, height, pixelRatio);
            return clientSession.SendRequest<EnrollDeviceInfo>(message, cancellationToken);
        }

        public Task<Sheet> GetViewByPath(string path, CancellationToken cancellationToken)
        {
            ViewByPathRequestMessage message = new ViewByPathRequestMessage(path);
            return clientSession.SendRequest<Sheet>(message, cancellationToken);
        }

        /// <summary>
        /// CommentsRequestMessage takes the page number first, ahead of the sheet item and the
        /// filter clause.
        /// </summary>
        public Task<ItemPage<Comment>> GetComments(ISheetItem sheetItem, int pageNumber, CommentsFilterClause clause, CancellationToken cancellationToken)
        {
            CommentsRequestMessage message = new CommentsRequestMessage(pageNumber, sheetItem, clause);
            return clientSession.SendRequest<ItemPage<Comment>>(message, cancellationToken);
        }

        public Task<Comment> CreateComment(ISheetItem sheetItem, string text, string markupText, CancellationToken cancellationToken)
        {
            CreateCommentRequestMessage message = new CreateCommentRequestMessage(sheetItem, text);
            return clientSession.SendRequest<Comment>(message, cancellationToken);
        }

        public Task DeleteComment(Comment comment, CancellationToken cancellationToken)
        {
            DeleteCommentRequestMessage message = new DeleteCommentRequestMessage(comment);
            return clientSession.SendRequest<object>(message, cancellationToken);
        }

        public Task<IImage> GetUserImage(User user, CancellationToken cancellationToken)
        {
            UserImageRequestMessage message = new UserImageRequestMessage(user);
            return clientSession.SendRequest<IImage>(message, cancellationToken);
        }

        public Task<ItemPage<User>> GetUsers(Query query, int pageNumber, CancellationToken cancellationToken)
        {
            UsersRequestMessage message = new UsersRequestMessage(pageNumber, query);
            return clientSession.SendRequest<ItemPage<User>>(message, cancellationToken);
        }

        public Task<ItemPage<Project>> GetProjects(Query query,int pageNumber, CancellationToken cancellationToken)
        {
            ProjectsRequestMessage message = new ProjectsRequestMessage(pageNumber, query);
            return clientSession.SendRequest<ItemPage<Project>>(message, cancellationToken);
        }

        public Task<IImage> GetVizSnapshotImage(VizSnapshot vizSnapshot, ImageType imageType, CancellationToken cancellationToken)
        {
            VizSnapshotRequestMessage message = new VizSnapshotRequestMessage(vizSnapshot, imageType);
            return clientSession.SendRequest<IImage>(message, cancellationToken);
        }

        /// <summary>
        /// Always throws NotSupportedException synchronously, before any task exists, so callers
        /// get the exception at the call rather than on await.
        /// </summary>
        public Task DeepLinkReauthenticate(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
    }
}
