namespace Seldavex.Mobile.Client
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Seldavex.Mobile.Domain;

    /// <summary>
    /// Repository providing access to comment resources with a variety of fetching and caching strategies.
    /// </summary>
    public class CommentsRepository : ICommentsRepository
    {
        public CommentsRepository(ICommentsFetchingStrategy commentsFetchingStrategy, Seldavex.Mobile.Core.IImageFetchingStrategy<Domain.User> userImageFetchingStrategy)
        {
            if (null == commentsFetchingStrategy)
            {
                throw new ArgumentNullException(nameof(commentsFetchingStrategy));
            }

            if (null == userImageFetchingStrategy)
            {
                throw new ArgumentNullException(nameof(userImageFetchingStrategy));
            }

            this.commentsFetchingStrategy = commentsFetchingStrategy;
            this.userImageFetchingStrategy = userImageFetchingStrategy;
        }
        #region ICommentsRepository
        
        /// <summary>
        /// Get the view for the specified path.
        /// </summary>
        /// <param name="path">Path to view.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A view.</returns>
        public Task<Domain.Sheet> GetViewByPath(string path, System.Threading.CancellationToken cancellationToken)
        {
            return this.commentsFetchingStrategy.GetViewByPath(path, cancellationToken);
        }

        /// <summary>
        /// Get all comments on the specified sheet item.
        /// </summary>
        /// <param name="sheetItem">Item.</param>
        /// <param name="pageNumber">Page to get.</param>
        /// <param name="clause">Optional filter clause.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>All comments on the item.</returns>
        public Task<ItemPage<Comment>> GetComments(ISheetItem sheetItem, int pageNumber, CommentsFilterClause clause, System.Threading.CancellationToken cancellationToken)
        {
            return this.commentsFetchingStrategy.GetComments(sheetItem, pageNumber, clause, cancellationToken);
        }

        /// <summary>
        /// Create a comment on the server.
        /// </summary>
        /// <param name="sheetItem">Sheet item to get comment.</param>
        /// <param name="text">Comment text.</param>
        /// <param name="markupText">Comment text.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task from which to get results.</returns>
        public Task<Comment> CreateComment(ISheetItem sheetItem, string text, string markupText, System.Threading.CancellationToken cancellationToken)
        {
            return this.commentsFetchingStrategy.CreateComment(sheetItem, text, markupText, cancellationToken);
        }

        /// <summary>
        /// Delete a comment on the server.
        /// </summary>
        /// <param name="comment">Comment to delete</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task from which to confiorm deletion.</returns>
        public Task DeleteComment(Comment comment, System.Threading.CancellationToken cancellationToken)
        {
            return this.commentsFetchingStrategy.DeleteComment(comment, cancellationToken);
        }

        /// <summary>
        /// Gets the vizshot image from the server.
        /// </summary>
        /// <param name="vizSnapshot">Visualization Snapshot for item.</param>
        /// <param name="imageType">Image type to retrieve.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task from which to get results.</returns>
        public Task<IImage> GetVizSnapshotImage(VizSnapshot vizSnapshot, ImageType imageType,System.Threading.CancellationToken cancellationToken)
        {
            return this.commentsFetchingStrategy.GetVizSnapshotImage(vizSnapshot, imageType, cancellationToken);
        }

        /// <summary>
        /// Gets the users from the server.
        /// </summary>
        /// <param name="query">The user to match.</param>
        /// <param name="pageNumber">Page of results to return</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task from which to get results.</returns>
        public Task<ItemPage<Domain.User>> GetUsers(Domain.Query query, int pageNumber, System.Threading.CancellationToken cancellationToken)
        {
            return this.commentsFetchingStrategy.GetUsers(query, pageNumber, cancellationToken);
        }

        /// <summary>
        /// Gets the user image for the specified user.
        /// </summary>
        /// <param name="user">User to get image resource for.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="cacheFreshness">Cached image restrictions.</param>
        /// <returns>Raw image data.</returns>
        public Task<IImage> GetUserImage(Domain.User user, System.Threading.CancellationToken cancellationToken, CacheFreshness cacheFreshness = CacheFreshness.Recent)
        {
            // Freshness is passed through; whether it is honored depends on the injected strategy.
            return this.userImageFetchingStrategy.GetImage(user, cancellationToken, cacheFreshness);
        }
        #endregion
        #region Fields
        
        private readonly ICommentsFetchingStrategy commentsFetchingStrategy;
        private readonly Seldavex.Mobile.Core.IImageFetchingStrategy<Domain.User> userImageFetchingStrategy;

        #endregion
    }
}
