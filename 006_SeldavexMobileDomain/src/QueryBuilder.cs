/*
 * The mutable builder behind IQueryBuilder. It keeps up to three sort fields with the most recent
 * first, keeps one filter per field and one item-type filter, and snapshots the result into a
 * Query. A nested visitor finds any existing filter that occupies the same slot as a new one, so
 * adding replaces it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Seldavex.Mobile.Domain
{
    public sealed class QueryBuilder : IQueryBuilder
    {
        /// <summary>
        /// Cap on the number of kept sort fields; adding beyond it drops the oldest.
        /// </summary>
        const int MaxSortFieldCount = 3;

        #region Sort Related Members
        IList<SortField> sortFields = new List<SortField>();
        public void AddSortField(SortField sortField)
        {
            // Remove duplicate sort fields
            var matchedItem = sortFields.FirstOrDefault(arg => arg.Field == sortField.Field);
            // Matching is by field alone, so adding a field again with a new direction replaces
            // its old entry.
            if (matchedItem != null)
            {
                sortFields.Remove(matchedItem);
            }

            // Example: [A,B,C] plus new D removes C at index 2, then inserts D at the front,
            // giving [D,A,B]. Re-adding B to [D,A,B] first removes B, so nothing is dropped, and
            // the result is [B,D,A].
            if (sortFields.Count >= MaxSortFieldCount)
            {
                sortFields.RemoveAt(MaxSortFieldCount - 1);
            }

            sortFields.Insert(0, sortField);
        }

        public SortField PrimarySortField
        {
            // The most recently added sort field, or null when there is none.
            get { return sortFields == null || sortFields.Count == 0 ? null : sortFields[0]; }
        }
        #endregion

        #region Filter Expressions Related Members
        List<FilterExpression> filterExpressions = new List<FilterExpression>();
        public IReadOnlyList<FilterExpression> Filters { get { return filterExpressions; } }

        /// <summary>
        /// Removing first keeps one filter per slot; the new filter goes to the end, not to the old
        /// position.
        /// </summary>
        public void AddFilter(FilterExpression filterToAdd)
        {
            RemoveFilter(filterToAdd);
            filterExpressions.Add(filterToAdd);
        }

        /// <summary>
        /// Returns false when no filter shares the slot. A null argument throws from the
        /// nominator's constructor.
        /// </summary>
        public bool RemoveFilter(FilterExpression filterToRemove)
        {
            var matchedFilter = FindFilterWithMatchingField(filterToRemove);
            return matchedFilter != null && filterExpressions.Remove(matchedFilter);
        }

        private FilterExpression FindFilterWithMatchingField(FilterExpression filterExpression)
        {
            // One visitor is reused across the items, and the loop returns at the first hit, so
            // the earliest matching filter is the one chosen.
            var visitor = new MatchingFieldFilterExpressionNominator(filterExpression);
            foreach (FilterExpression item in filterExpressions)
            {
                item.Accept(visitor);
                if (visitor.MatchingFilter != null)
                {
                    return visitor.MatchingFilter;
                }
            }
            return null;
        }

        /// <summary>
        /// Records a visited filter as the match when it occupies the same slot as the filter given
        /// at construction.
        /// </summary>
        private class MatchingFieldFilterExpressionNominator : FilterExpressionVisitor
        {
            private readonly FilterExpression filterExpression;
            public FilterExpression MatchingFilter { get; private set; }

            public MatchingFieldFilterExpressionNominator(FilterExpression filterExpression)
            {
                if (filterExpression == null)
                {
                    throw new ArgumentNullException(nameof(filterExpression));
                }

                this.filterExpression = filterExpression;
            }

            private bool PropertyFilterFieldMatch(IPropertyFilterExpression visitedFilterExpression)
            {
                var thisFilterExpression = filterExpression as IPropertyFilterExpression;
                // Any property filter types match when their fields are equal; for example, a date
                // filter and a string filter on the same field replace each other.
                return thisFilterExpression != null && visitedFilterExpression.Field == thisFilterExpression.Field;
            }

            public override void Visit(StringPropertyFilterExpression stringFilterExpression)
            {
                if (this.PropertyFilterFieldMatch(stringFilterExpression))
                {
                    MatchingFilter = stringFilterExpression;
                }
            }

            public override void Visit(WorkbookPropertyFilterExpression workbookFilterExpression)
            {
                if (this.PropertyFilterFieldMatch(workbookFilterExpression))
                {
                    MatchingFilter = workbookFilterExpression;
                }
            }

            public override void Visit(DatePropertyFilterExpression dateFilterExpression)
            {
                if (this.PropertyFilterFieldMatch(dateFilterExpression))
                {
                    MatchingFilter = dateFilterExpression;
                }
            }

            /// <summary>
            /// Any existing item-type filter matches an incoming item-type filter, whatever its
            /// ItemType, so only one is kept.
            /// </summary>
            public override void Visit(SheetItemTypeFilterExpression sheetItemTypeFilter)
            {
                var thisSheetItemTypeFilter = filterExpression as SheetItemTypeFilterExpression;
                if (thisSheetItemTypeFilter != null)
                {
                    this.MatchingFilter = sheetItemTypeFilter;
                }
            }
        }
        #endregion

        public string Search { get; set; }

        public Query GetQuery()
        {
            // Query copies the lists, so later changes to the builder do not affect the returned
            // query.
            return new Query(this.Search, this.filterExpressions, this.sortFields);
        }
    }
}
