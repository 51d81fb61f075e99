namespace Seldavex.Mobile.Client
{
    using Seldavex.Mobile.Client.Http.VizPortal;
    using Seldavex.Mobile.Core;

    public sealed class CommentPageResult : PageResult
    {
        #region Public

        public CommentPageResult(int totalCount, bool moreItems, CommentItem[] comments, Domain.User[] users, bool canUserDeleteAllComments = false, Error[] errors = null)
        {
            // Server errors are turned into exceptions before any field is set, so an object with
            // errors is never built.
            errors.ThrowIfPopulated(VizPortalErrorCodeMapper.MapError);

            this.TotalCount = totalCount;
            this.MoreItems = moreItems;
            this.CommentItems = comments;

            // Populate other resource references as appropriate
            ReferenceResolver.ResolveOwners(comments, users);

            // In the event of 'admin comment delete' feature is on then site admin can delete every comment, result is returned from the server in 'canUserDeleteAllComments' property
            if (FeatureFlags.IsCommentingDeleteEnabled)
            {
                // Overrides each comment's delete permission with the server's flag only when the
                // feature is enabled; otherwise the comment's own value stays.
                foreach (CommentItem commentItem in comments)
                {
                    commentItem.Comment.CanDeleteWithoutOwnership = canUserDeleteAllComments;
                }
            }
        }
        #endregion
        #region Properties

        /// <summary>
        /// True when the server has further pages after this one.
        /// </summary>
        public bool MoreItems
        {
            get;
        }
        
        /// <summary>
        /// Gets the comments.
        /// </summary>
        /// <value>The comments.</value>
        public System.Collections.Generic.IReadOnlyList<CommentItem> CommentItems
        {
            get;
        }
        #endregion
    }
}
