/*
 * Request message for one page of projects, optionally narrowed by a query. The constructor
 * rejects page numbers below 1, so pages are 1-based and PageNumber is never below 1. Accept
 * dispatches to the visitor overload for this type.
 */
using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public sealed class ProjectsRequestMessage : IRequestMessage
    {
        private readonly Int32 pageNumber;
        private readonly Query query;

        public ProjectsRequestMessage(Int32 pageNumber, Query query = null)
        {
            if (pageNumber < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(pageNumber));
            }
            this.pageNumber = pageNumber;
            // A null query is kept as null and passed through as-is.
            this.query = query;
        }

        /// <summary>
        /// The requested page number.
        /// </summary>
        public Int32 PageNumber
        {
            get { return pageNumber; }
        }

        public Query Query
        {
            get { return query; }
        }

        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
