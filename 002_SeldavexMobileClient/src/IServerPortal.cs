/*
 * Defines the full portal a signed-in client uses against one server, extending the credential
 * operations with content browsing and disposal. Workbooks, sheets, users, projects and comments
 * come back as pages chosen by query and page number, and images come back as IImage. Favorites,
 * recents and comments can also be changed, and requests can be suspended and later resumed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public interface IServerPortal : ICredentialsServerPortal, IDisposable
    {
        Task<ItemPage<Workbook>> GetWorkbooks(Query query, int pageNumber, CancellationToken cancellationToken);
        Task<ItemPage<Workbook>> GetFavoriteWorkbooks(Query query, int pageNumber, CancellationToken cancellationToken);
        Task<ItemPage<Workbook>> GetRecentWorkbooks(Query query, int pageNumber, CancellationToken cancellationToken);
        Task<ItemPage<Sheet>> GetSheets(Query query, int pageNumber, CancellationToken cancellationToken);
        Task<ItemPage<Sheet>> GetFavoriteSheets(Query query, int pageNumber, CancellationToken cancellationToken);
        Task<ItemPage<Sheet>> GetRecentSheets(Query query, int pageNumber, CancellationToken cancellationToken);
        /// <summary>
        /// Unlike the other listing calls, detailed recents take no page number and mix item kinds
        /// as ISheetItem.
        /// </summary>
        Task<ItemPage<ISheetItem>> GetDetailedRecents(Query query, CancellationToken cancellationToken);
        /// <summary>
        /// Field values are fetched for a set of sheet items and one field, narrowed by label text,
        /// with a separate count query.
        /// </summary>
        Task<ItemPage<FieldValue>> GetFieldValues(SheetItemSet itemSet, ResourceType resourceType, FieldIdentifier fieldIdentifier,
            Query countQuery, string labelMatchText, int pageNumber, CancellationToken cancellationToken);
        Task MarkAsRecentlyViewed(ISheetItem sheetItem, CancellationToken cancellationToken);
        /// <summary>
        /// Sheet images are addressed by identifier and rendered size, with maxAge and an optional
        /// lastModified for freshness.
        /// </summary>
        Task<IImage> GetSheetImage(string sheetIdentifier, int scaleFactor, int width, int height, System.TimeSpan maxAge, System.DateTimeOffset? lastModified, CancellationToken cancellationToken);
        Task<IImage> GetThumbnailImage(ISheetItem sheetItem, CancellationToken cancellationToken);
        Task<IFavoriteIdentifierList> GetFavoriteIdentifierList(CancellationToken cancellationToken);
        Task UpdateFavorite(ISheetItem sheetItem, bool isFavorite, CancellationToken cancellationToken);
        Task<Sheet> GetViewByPath(string path, CancellationToken cancellationToken);
        Task<ItemPage<Comment>> GetComments(ISheetItem sheetItem, int pageNumber, CommentsFilterClause clause, CancellationToken cancellationToken);
        Task<Comment> CreateComment(ISheetItem sheetItem, string text, string markupText, CancellationToken cancellationToken);
        Task DeleteComment(Comment comment, CancellationToken cancellationToken);
        /// <summary>
        /// GetUserImage here takes no freshness argument, unlike the one in ICommentsRepository.
        /// </summary>
        Task<IImage> GetUserImage(User user, CancellationToken cancellationToken);
        Task<ItemPage<User>> GetUsers(Query query, int pageNumber, CancellationToken cancellationToken);
        Task<ItemPage<Project>> GetProjects(Query query, int pageNumber, CancellationToken cancellationToken);
        Task<IImage> GetVizSnapshotImage(VizSnapshot vizSnapshot, ImageType imageType, CancellationToken cancellationToken);
        void SuspendRequests();
        void ResumeRequests();

        /// <summary>
        /// Reauthenticates the session using background-safe implmentation of IAuthenticatorSlim
        /// </summary>
        /// <param name="cancellationToken"></param>
        Task DeepLinkReauthenticate(CancellationToken cancellationToken);
    }
}
