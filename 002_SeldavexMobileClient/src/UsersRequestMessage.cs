/*
 * Describes a one-based page request for users, with an optional query, and dispatches it to a
 * visitor.
 */
namespace Seldavex.Mobile.Client
{
    using System;
    using Seldavex.Mobile.Domain;

    public sealed class UsersRequestMessage : IRequestMessage
    {
        private readonly int pageNumber;
        private readonly Query query;

        public UsersRequestMessage(int pageNumber, Query query = null)
        {
            // Pages start at 1, so 0 or a negative value throws ArgumentOutOfRangeException before
            // any field is set.
            if (pageNumber < 1)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }
            this.pageNumber = pageNumber;
            // A null query is stored as given, with no default put in its place.
            this.query = query;
        }

        /// <summary>
        /// Gets the requested page number.
        /// </summary>
        /// <value>The page number.</value>
        public int PageNumber
        {
            get
            {
                return this.pageNumber;
            }
        }

        public Query Query
        {
            get { return this.query; }
        }

        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
