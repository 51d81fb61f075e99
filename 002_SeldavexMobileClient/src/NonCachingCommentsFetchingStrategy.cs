namespace Seldavex.Mobile.Client
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Seldavex.Mobile.Domain;

    /// <summary>
    /// Comments fetching strategy for remote comment resources.
    /// </summary>
    public class NonCachingCommentsFetchingStrategy : ICommentsFetchingStrategy
    {
        #region Public

        /// <summary>Initializes a new instance of the <see cref="NonCachingCommentsFetchingStrategy"/> class.</summary>
        /// <param name="serverPortal">The server portal to fetch from.</param>
        public NonCachingCommentsFetchingStrategy(IServerPortal serverPortal)
        {
            if (serverPortal == null)
            {
                throw new ArgumentNullException("serverPortal");
            }
            this.serverPortal = serverPortal;
        }
        
        #endregion
        #region ICommentsFetchingStrategy

        /// <summary>
        /// Get the view for the specified path.
        /// </summary>
        /// <param name="path">Path to view.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A view.</returns>
        public async Task<Sheet> GetViewByPath(string path, System.Threading.CancellationToken cancellationToken)
        {
            // No ConfigureAwait(false) here, unlike GetVizSnapshotImage, so this call resumes on
            // the caller's captured context.
            return await this.serverPortal.GetViewByPath(path, cancellationToken);
        }

        /// <summary>Get all comments on the specified sheet item.</summary>
        /// <param name="sheetItem">Item.</param>
        /// <param name="pageNumber">Page to get.</param>
        /// <param name="clause">Comments filter clause</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>All comments on the item.</returns>
        public async Task<ItemPage<Comment>> GetComments(ISheetItem sheetItem, int pageNumber, CommentsFilterClause clause, System.Threading.CancellationToken cancellationToken)
        {
            return await this.serverPortal.GetComments(sheetItem, pageNumber, clause, cancellationToken);
        }


        /// <summary>
        /// Create a comment on the server.
        /// </summary>
        /// <param name="sheetItem">Sheet item to get comment.</param>
        /// <param name="text">Comment text.</param>
        /// <param name="markupText">Comment text.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task from which to get results.</returns>
        public async Task<Domain.Comment> CreateComment(ISheetItem sheetItem, string text, string markupText, System.Threading.CancellationToken cancellationToken)
        {
            return await this.serverPortal.CreateComment(sheetItem, text, markupText, cancellationToken);
        }


        /// <summary>
        /// Delete a comment on the server.
        /// </summary>
        /// <param name="comment">Comment to delete</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task from which to confiorm deletion.</returns>
        public async Task DeleteComment(Domain.Comment comment, System.Threading.CancellationToken cancellationToken)
        {
            await this.serverPortal.DeleteComment(comment, cancellationToken);
        }

        /// <summary>
        /// Gets the vizshot image from the server.
        /// </summary>
        /// <param name="vizSnapshot">Visualization Snapshot for item.</param>
        /// <param name="imageType">Image type to retrieve.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task from which to get results.</returns>
        public async Task<IImage> GetVizSnapshotImage(VizSnapshot vizSnapshot, ImageType imageType, System.Threading.CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets this call resume on any thread, unlike the other methods
            // in this class.
            return await this.serverPortal.GetVizSnapshotImage(vizSnapshot, imageType, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the users from the server.
        /// </summary>
        /// <param name="query">The user to match.</param>
        /// <param name="pageNumber">Page of results to return</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task from which to get results.</returns>
        public async Task<ItemPage<Domain.User>> GetUsers(Domain.Query query, int pageNumber, System.Threading.CancellationToken cancellationToken)
        {
            return await this.serverPortal.GetUsers(query, pageNumber, cancellationToken);
        }
        #endregion      
        #region Fields
        private readonly IServerPortal serverPortal;
        #endregion      
    }
}
