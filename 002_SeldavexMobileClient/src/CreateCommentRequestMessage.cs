namespace Seldavex.Mobile.Client
{
    using System;
    using Domain;

    /// <summary>
    /// Request to create a comment on the server.
    /// </summary>
    public sealed class CreateCommentRequestMessage : IRequestMessage
    {
        /// <summary>
        /// Id and object type are read from the item on each property access, not captured at
        /// construction.
        /// </summary>
        Domain.ISheetItem sheetItem;
        
        #region Public
        
        /// <summary>Initializes a new instance of the <see cref="CreateCommentRequestMessage"/> class.</summary>
        /// <param name="sheetItem">Sheet item who's comments to get.</param>
        /// <param name="text">The text of requested comment.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sheetItem"/> was <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> was <c>null</c>.</exception>
        public CreateCommentRequestMessage(Domain.ISheetItem sheetItem, string text)
        {
            if (sheetItem == null)
            {
                throw new ArgumentNullException("sheetItem");
            }

            // Empty text is accepted; only null is rejected.
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            this.sheetItem = sheetItem;
            this.Text = text;
        }
        
        #endregion
        #region IRequestMessage

        /// <summary>
        /// Applies the message to a <see cref="IRequestMessageVisitor&lt;&gt;"/>.
        /// </summary>
        /// <returns>Resultant value.</returns>
        /// <param name="visitor">Visitor to apply.</param>
        /// <typeparam name="TResult">Type of resultant value.</typeparam>
        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the identifier of the item to comment on.
        /// </summary>
        /// <value>The item identifier.</value>
        public int CommentableId
        {
            get
            {
                // Convert.ToInt32 throws when the Id cannot be converted to an int, for example a
                // non-numeric string or a value out of range.
                return Convert.ToInt32(this.sheetItem.Id);
            }
        }
        
        /// <summary>
        /// Gets the object type of the item to comment on.
        /// </summary>
        /// <value>The item type.</value>
        public string CommentableType
        {
            get
            {
                return this.sheetItem.GetObjectType();
            }
        }

        /// <summary>
        /// Gets the text of the new comment for the request.
        /// </summary>
        /// <value>The comment text</value>
        public string Text
        {
            get;
        }

        #endregion
    }

}
