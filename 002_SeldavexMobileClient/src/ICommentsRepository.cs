using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public interface ICommentsRepository
    {
        /// <summary>
        /// Issue a request to fetch a <see cref="Sheet"/> (Viz) from the ServerPortal by path
        /// </summary>
        /// <param name="path">Path to the == Viz ==</param>
        /// <param name="cancellationToken"></param>
        /// <returns> A newly instantiated Viz </returns>
        /// <remarks> The nomenclature is a bit confusing here. The <see cref="Sheet"/> instantiated
        /// is a <see cref="ISheetItem"/> in the domain </remarks>
        Task<Sheet> GetViewByPath(string path, CancellationToken cancellationToken);

        /// <summary>
        /// Issue a request to fetch <see cref="Comment"/>'s from the ServerPortal
        /// </summary>
        /// <param name="sheetItem"> The viz whose comments will be fetched.
        /// Note while this is a ISheetItem per the existing domain model, comments are actually tied
        /// to and image snapshot of a viz at a point in time. As such the argumen is effectively to identify the viz. </param>
        /// <param name="pageNumber"> The page number of results being requested. Note the paging is
        /// currently configured to page through all comments in a single so this should be specified as 0</param>
        /// <param name="clause"> Filter to provide for comment fetching</param>
        /// <param name="cancellationToken"> Token used to cancel the request </param>
        /// <returns></returns>
        Task<ItemPage<Comment>> GetComments(ISheetItem sheetItem, int pageNumber, CommentsFilterClause clause, CancellationToken cancellationToken);

        /// <summary>
        /// Issues a request to create a comment
        /// </summary>
        /// <param name="sheetItem"> The viz to which the comment relates. Note
        /// that comments are attached to an image snapshot of the viz at point in time. As such the argument is effectively to identify
        /// the viz. </param>
        /// <param name="text"> The text of the comment. Note at this time the comment is effectively also treated as markup </param>
        /// <param name="markupText"> The text that is marked up with mentions element(s). Current vizportal can only
        /// handle a single mention element per comment. </param>
        /// <param name="cancellationToken"> Token used to cancel the request </param>
        /// <remarks> Text supports up to 5000 3-byte unicode characters </remarks>
        Task<Comment> CreateComment(ISheetItem sheetItem, string text, string markupText, CancellationToken cancellationToken);

        /// <summary>
        /// Issue a request to delete a comment
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="cancellationToken"> Token used to cancel the request </param>
        /// <returns></returns>
        Task DeleteComment(Comment comment, CancellationToken cancellationToken);

        /// <summary>
        /// Issues a VizSnapshot request to fetch an image for the specified snapshot/imagetype.
        /// </summary>
        /// <param name="vizSnapshot"> The VizSnapshot to fetch an Image for </param>
        /// <param name="imageType"> The type of Image to request from the ServerModel. Note that a change
        /// in ScreenSize and ScaleFactor is the desired way to cause a server rendering </param>
        /// <param name="cancellationToken"> Token used to cancel the request </param>
        Task<IImage> GetVizSnapshotImage(VizSnapshot vizSnapshot, ImageType imageType, CancellationToken cancellationToken);

        /// <summary>
        /// Issue a request to fetch a <see cref="User"/>'s from the ServerPortal
        /// </summary>
        /// <param name="query"> The query specifying the filtering of Users. Currently this is limited to
        /// the search query in the comments autocomplete which is limited to match on Username and
        /// DisplayName with the query argument here. See <see cref="Seldavex.Mobile.Client.Http.VizPortal"/>
        /// for the query string to User.Filter mapping
        /// </param>
        /// <param name="pageNumber"> The page number of results being requested. Note the paging is
        /// currently configured to page through all users in a single request (i.e. the comments autocomplete query) so this should be specified as 0</param>
        /// <param name="cancellationToken"> Token used to cancel the request </param>
        Task<ItemPage<User>> GetUsers(Query query, int pageNumber, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the user image for given user
        /// </summary>
        /// <param name="user">The user for which to get the image</param>
        /// <param name="cancellationToken">Used to cancel the request</param>
        /// <param name="cacheFreshness">How fresh should the image be.</param>
        /// <returns> IImage with the user image. A placeholder image if couldn't download the image. </returns>
        Task<IImage> GetUserImage(User user, CancellationToken cancellationToken, CacheFreshness cacheFreshness = CacheFreshness.Now);
    }
}
