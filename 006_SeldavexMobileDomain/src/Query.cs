/*
 * An immutable snapshot of search text, filters and sort fields. The constructor copies both
 * sequences into arrays, so later changes to the source lists do not reach the query.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Seldavex.Mobile.Domain
{
    public sealed class Query
    {
        private readonly string search;
        private readonly IReadOnlyList<FilterExpression> filters;
        private readonly IReadOnlyList<SortField> sortFields;

        public Query(string search = null, IEnumerable<FilterExpression> filters = null,
            IEnumerable<SortField> sortFields = null)
        {
            // Whitespace-only search is normalized to null, so a search of spaces counts as no
            // search.
            this.search = string.IsNullOrWhiteSpace(search) ? null : search;

            this.filters = filters == null ? new FilterExpression[0] : filters.ToArray();

            this.sortFields = sortFields == null ? new SortField[0] : sortFields.ToArray();
        }

        public string Search { get { return this.search; } }
        /// <summary>
        /// True when there is search text or at least one filter; sort fields alone do not count.
        /// </summary>
        public bool HasFilters { get { return !string.IsNullOrEmpty(this.Search) || this.filters.Count > 0; } }
        public IReadOnlyList<FilterExpression> Filters { get { return this.filters; } }

        public IReadOnlyList<SortField> SortFields { get { return this.sortFields; } }

        /// <summary>
        /// Visits the filters in stored order; the search text and sort fields are not visited.
        /// </summary>
        public void Accept(IFilterExpressionVisitor visitor)
        {
            foreach (FilterExpression item in this.filters)
            {
                item.Accept(visitor);
            }
        }

        /// <summary>
        /// Shared empty query with no search, filters or sorts.
        /// </summary>
        public static readonly Query None = new Query();
    }
}
