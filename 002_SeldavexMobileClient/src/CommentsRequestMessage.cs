namespace Seldavex.Mobile.Client
{
    using System;
    
    /// <summary>
    /// Request to fetch comments for a given sheet item.
    /// </summary>
    public sealed class CommentsRequestMessage : IRequestMessage
    {
        #region Public
        
        /// <summary>Initializes a new instance of the <see cref="CommentsRequestMessage"/> class.</summary>
        /// <param name="pageNumber">Page to get.</param>
        /// <param name="sheetItem">Sheet item who's comments to get.</param>
        /// <param name="clause">Comments filter clause</param>
        /// <exception cref="ArgumentOutOfRangeException">The page number was less than 1.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="sheetItem"/> was <c>null</c>.</exception>
        public CommentsRequestMessage(int pageNumber, Domain.ISheetItem sheetItem, CommentsFilterClause clause)
        {
            // Pages are numbered from 1; zero or negative values are rejected here.
            if (pageNumber < 1)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }
            if (sheetItem == null)
            {
                throw new ArgumentNullException("sheetItem");
            }

            this.PageNumber = pageNumber;
            this.SheetItem = sheetItem;
            // The filter clause is not checked and may be null.
            this.FilterClause = clause;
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
            // Double dispatch: the visitor chooses its overload from this concrete message type.
            return visitor.Visit(this);
        }
        
        #endregion
        #region Properties

        /// <summary>
        /// Gets the requested page number.
        /// </summary>
        /// <value>The page number.</value>
        public int PageNumber
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets the sheet item.
        /// </summary>
        /// <value>The sheet item.</value>
        public Domain.ISheetItem SheetItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the extra filters.
        /// </summary>
        /// <value>The extra filters.</value>
        public CommentsFilterClause FilterClause
        {
            get;
            private set;
        }

        #endregion
    }
}
