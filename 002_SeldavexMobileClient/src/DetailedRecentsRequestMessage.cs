/*
 * Request message for detailed recent items, optionally narrowed by a query, and dispatched to the
 * visitor's matching Visit overload.
 */
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public sealed class DetailedRecentsRequestMessage : IRequestMessage
    {
        public Query Query
        {
            get;
        }

        public DetailedRecentsRequestMessage(Query query = null)
        {
            Query = query;
        }

        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
