namespace Seldavex.Mobile.Client
{
    using System;
    using Seldavex.Mobile.Client.Http.VizPortal;

    /// <summary>
    /// Fully fledged comment
    /// </summary>
    public sealed class CommentItem : PageResult, IOwnerReference
    {
        #region Public

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentItem"/> class.
        /// </summary>
        /// <param name="id">The unique id of the comment.</param>
        /// <param name="text">The text that the user entered.</param>
        /// <param name="createdAt">The time of creation.</param>
        /// <param name="authorId">Author Id.</param>
        /// <param name="vizSnapshot">The visualization snapshot attached to the comment.</param>
        public CommentItem(int id, string text, DateTime createdAt, int? authorId, Domain.VizSnapshot vizSnapshot)
        {
            // Only the author id is known here; the author object is attached later through
            // SetOwner.
            this.OwnerIdentifier = authorId;
            this.Comment = new Domain.Comment
            {
                Id = id,
                Text = text,
                CreatedAt = createdAt,
                VizSnapshot = vizSnapshot
            };
        }
        #endregion
        #region Properties

        public Domain.Comment Comment
        {
            get;
        }

        #endregion
        #region IOwnerReference implementation

        public int? OwnerIdentifier
        {
            get;
        }

        /// <summary>
        /// Update the value of the Comment.Author property.
        /// </summary>
        /// <param name="owner">User that owns this comment</param>
        public void SetOwner(Domain.User owner)
        {
            // A null owner leaves any existing Author unchanged instead of clearing it.
            if(null != owner)
            {
                this.Comment.Author = owner;
            }
        }

        #endregion
    }
}
