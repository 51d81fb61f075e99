using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public interface ICommentsFetchingStrategy
    {
        /// <summary>
        /// Issue a GetViewResource request to the ServerPortal
        /// </summary>
        /// <param name="path"> Workbook/Sheet URL that can be passed directly to the GetViewResource query </param>
        /// <param name="cancellationToken"> Token used to cancel the request </param>
        /// <returns></returns>
        Task<Sheet> GetViewByPath(string path, CancellationToken cancellationToken);

        /// <summary>
        /// Comments come back one page at a time. Page 0 is the only page when paging covers all
        /// comments.
        /// </summary>
        Task<ItemPage<Comment>> GetComments(ISheetItem sheetItem, int pageNumber, CommentsFilterClause clause, CancellationToken cancellationToken);
        /// <summary>
        /// The text and the markup text are sent together. The markup holds the mention elements.
        /// </summary>
        Task<Comment> CreateComment(ISheetItem sheetItem, string text, string markupText, CancellationToken cancellationToken);
        /// <summary>
        /// The comment passed in identifies the comment to delete.
        /// </summary>
        Task DeleteComment(Comment comment, CancellationToken cancellationToken);
        /// <summary>
        /// Issues a VizSnapshot request to the ServerPortal
        /// </summary>
        /// <param name="vizSnapshot"> The VizSnapshot to fetch an Image for </param>
        /// <param name="imageType"> The type of Image to request from the ServerModel. Note that a change
        /// in ScreenSize and ScaleFactor is the desired way to cause a server rendering </param>
        /// <param name="cancellationToken"> Token used to cancel the request </param>
        Task<IImage> GetVizSnapshotImage(VizSnapshot vizSnapshot, ImageType imageType, CancellationToken cancellationToken);

        /// <summary>
        /// Issues a Users request to the Server Portal
        /// </summary>
        /// <param name="query"> Query used. Currently this is limited to the parameterization used in
        /// the CommentsQueryBuilder as the only currently supported filter is a matching name in the Autocomplete
        /// </param>
        /// <param name="cancellationToken"> Token used to cancel the request </param>
        Task<ItemPage<User>> GetUsers(Query query, int pageNumber, CancellationToken cancellationToken);
    }
}
