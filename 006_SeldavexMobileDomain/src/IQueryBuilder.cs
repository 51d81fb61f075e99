/*
 * Builder contract that collects search text, sort fields and filters, then produces a Query
 * snapshot through GetQuery.
 */
using System.Collections.Generic;

namespace Seldavex.Mobile.Domain
{
    public interface IQueryBuilder
    {
        string Search { get; set; }
        void AddSortField(SortField sortField);
        SortField PrimarySortField { get; }
        IReadOnlyList<FilterExpression> Filters { get; }
        void AddFilter(FilterExpression filterToAdd);
        bool RemoveFilter(FilterExpression filterToRemove);
        Query GetQuery();
    }
}
