using System.Collections.Generic;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Helpers to normalise queries and read the workbook and item-type filters found inside a
    /// query.
    /// </summary>
    public static class SheetItemQueryHelper
    {
        /// <summary>
        /// Shared default query, sorted ascending by sheet name. It is returned as it is, so
        /// callers must not change it.
        /// </summary>
        static readonly Query QuerySortedByName = new Query(sortFields: new[] { new SortField(FieldIdentifier.Name, SortDirection.Ascending) });

        /// <summary>
        /// Ensure that a query has sort fields specified.
        /// </summary>
        /// <returns>The query.</returns>
        /// <param name="query">The (possibly null) query to normalize.</param>
        public static Query NormalizeQuery(Query query)
        {
            if (query == null)
            {
                // A null query becomes the shared name-sorted default and keeps no search or
                // filters.
                return QuerySortedByName;
            }

            if (query.SortFields.Count == 0)
            {
                // Keeps the search and filters but adds the default name sort. A query that
                // already has sort fields is returned untouched.
                return new Query(query.Search, query.Filters, QuerySortedByName.SortFields);
            }

            return query;
        }

        /// <summary>
        /// Gets an appropriate comparer for the given sort fields.
        /// </summary>
        /// <returns>The comparer.</returns>
        /// <param name="query">Query to determine the comparer from.</param>
        public static IComparer<ISheetItem> GetComparer(Query query)
        {
            if (query != null && query.SortFields.Count > 0)
            {
                return SheetItemComparer.GetComparer(query.SortFields);
            }

            // If there is no query or no sort fields, the default comparer for the item type is
            // used.
            return Comparer<ISheetItem>.Default;
        }

        /// <summary>
        /// Gets the appropriate query for getting the child sheet of a given workbook.
        /// </summary>
        /// <returns>The query for child sheets.</returns>
        /// <param name="workbook">Workbook to create a query for.</param>
        public static Query GetQueryForChildSheets(Workbook workbook)
        {
            // Selects only views in this workbook. They come back in the order they appear in the
            // workbook.
            var filterExpressions = new FilterExpression[]
            {
                new WorkbookPropertyFilterExpression(FieldIdentifier.Parent, workbook),
                new SheetItemTypeFilterExpression(SheetItemType.Sheet)
            };

            var sortFields = new SortField[]
            {
                new SortField(FieldIdentifier.Index, SortDirection.Ascending)
            };

            return new Query(null, filterExpressions, sortFields);
        }

        /// <summary>
        /// Gets the value of the the parent workbook filter expression found in a query.
        /// </summary>
        /// <returns>The parent workbook value</returns>
        /// <param name="query">The query to search.</param>
        public static Workbook GetParentWorkbookFilterValue(Query query)
        {
            if (query == null)
            {
                return null;
            }
            else
            {
                var nominator = new ParentWorkbookNominator();
                query.Accept(nominator);
                return nominator.ParentWorkbook;
            }
        }

        /// <summary>
        /// Determines if a query contains a parent workbook filter expression.
        /// </summary>
        /// <returns><c>true</c>, if a query has a parent workbook filter, <c>false</c> otherwise.</returns>
        /// <param name="query">Query to search.</param>
        public static bool HasParentWorkbookFilter(Query query)
        {
            return GetParentWorkbookFilterValue(query) != null;
        }

        /// <summary>
        /// Tries to determine the type of sheet item being searched for.
        /// </summary>
        /// <returns>A sheet item type, or `null` if it can't be determined.</returns>
        /// <param name="query">Query.</param>
        public static SheetItemType? FindSheetItemType(Query query)
        {
            if (query == null)
            {
                return null;
            }
            else
            {
                var nominator = new SheetItemTypeFilterExpressionNominator();
                query.Accept(nominator);
                return nominator.ItemType;
            }
        }

        /// <summary>
        /// A helper class used to extract the `WorkbookPropertyFilterExpression` from an expression tree.
        /// </summary>
        sealed class ParentWorkbookNominator : FilterExpressionVisitor
        {
            public Workbook ParentWorkbook { get; private set; }

            /// <summary>
            /// If several workbook-id filters are present, the last one visited wins.
            /// </summary>
            public override void Visit(WorkbookPropertyFilterExpression workbookFilter)
            {
                if (workbookFilter.Field == FieldIdentifier.Parent)
                {
                    this.ParentWorkbook = workbookFilter.Value;
                }
            }
        }

        /// <summary>
        /// A helper class used to extract a single `SheetItemTypeFilterExpression` from an expression tree.
        /// </summary>
        sealed class SheetItemTypeFilterExpressionNominator : FilterExpressionVisitor
        {
            /// <summary>
            /// The type is reported only when exactly one item-type filter exists. Zero filters, or
            /// two or more (even two that agree), give null.
            /// </summary>
            int itemTypeCount = 0;
            SheetItemType? itemType = null;

            public SheetItemType? ItemType
            {
                get
                {
                    if (this.itemTypeCount == 1)
                    {
                        return this.itemType;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
                
            public override void Visit(SheetItemTypeFilterExpression expression)
            {
                this.itemTypeCount++;

                if (this.itemType == null)
                {
                    this.itemType = expression.ItemType;
                }
            }
        }
    }
}
