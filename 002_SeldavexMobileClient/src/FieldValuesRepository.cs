/*
 * Builds a paged collection of values for one filter field, taking one of four paths: a fixed list
 * for date published, two format options, a hierarchical project list from the nested-projects
 * callback, or values from the field-values callback for views and workbooks merged into one
 * stream. Collection pages are 0-based and server pages 1-based, so each loader adds one to the
 * page index. The three Supports flags are set once at construction, and only
 * SupportsNestedProjects affects which path is taken here.
 */
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    /// <summary> Manages a paged collection of field values. </summary>
    public class FieldValuesRepository : IFieldValuesRepository
    {
        /// <summary>
        /// Page size given to Merge and Coalesce when the view and workbook streams are combined.
        /// </summary>
        const int FieldValuesPageSize = 100;

        public FieldValuesRepository(
            Func<SheetItemSet, ResourceType, FieldIdentifier, Query, string, int, CancellationToken, Task<ItemPage<FieldValue>>> getFieldValues,
            Func<Query, int, CancellationToken, Task<ItemPage<Project>>> getNestedProjects,
            bool supportsFilters, bool supportsUnifiedApi, bool supportsNestedProjects
            )
        {
            // Only getFieldValues is required; getNestedProjects may be null because
            // GetFieldValues checks it before taking the project path.
            if (getFieldValues == null)
            {
                throw new ArgumentNullException(nameof(getFieldValues));
            }

            this.getFieldValues = getFieldValues;
            this.getNestedProjects = getNestedProjects;
            SupportsFilters = supportsFilters;
            SupportsUnifiedApi = supportsUnifiedApi;
            SupportsNestedProjects = supportsNestedProjects;
        }

        public bool SupportsFilters { get; }
        public bool SupportsUnifiedApi { get; }
        public bool SupportsNestedProjects { get; }

        public IPagedCollection<FieldValue> GetFieldValues(SheetItemSet itemSet, FieldIdentifier fieldIdentifier, Query countQuery, string labelMatchText)
        {
            IPagedCollection<FieldValue> fieldValues = null;
            if (fieldIdentifier == FieldIdentifier.DatePublished)
            {
                // These metrics are for date published values, so they can't be used for date viewed
                IReadOnlyList<FieldValue> dateMetrics = new FieldValue[] {
                    new FieldValue("1", "All", 3389),
                    new FieldValue("2", "Today", 14),
                    new FieldValue("3", "Yeserday", 29),
                    new FieldValue("4", "Earlier This Month", 63),
                    new FieldValue("5", "2015", 152),
                    new FieldValue("6", "2014", 321),
                    new FieldValue("7", "2013", 400),
                    new FieldValue("8", "2012", 438),
                    new FieldValue("9", "2011", 500),
                };
                // Match text is a case-insensitive prefix test on Label; for example, "20" keeps
                // only the five year entries, and null or empty text keeps all nine.
                if (!string.IsNullOrEmpty(labelMatchText))
                {
                    dateMetrics = dateMetrics.Where(x => x.Label.StartsWith(labelMatchText, StringComparison.OrdinalIgnoreCase)).ToArray();
                }
                fieldValues = dateMetrics.ToDeferredPagedCollection();
            }
            else if (fieldIdentifier == FieldIdentifier.Format)
            {
                    // Each option's value is the SheetItemType name, so a selected option can be
                    // mapped back to an item type.
                    fieldValues = new [] { new FieldValue(SheetItemType.Workbook.ToString(), Strings.WorkbooksOnlyFormatFilterOption), new FieldValue(SheetItemType.Sheet.ToString(), Strings.SheetsOnlyFormatFilterOption) }.ToPagedCollection();
            }
            // Special case for projects if supported and getting hierarchical projects 
            else if (fieldIdentifier == FieldIdentifier.ProjectName && SupportsNestedProjects && getNestedProjects != null && itemSet == SheetItemSet.All && !countQuery.HasFilters && string.IsNullOrEmpty(labelMatchText))
            {
                // The hierarchical path runs only for all items, with no filters and no match
                // text; otherwise project names use the merged path below. Sorts on FieldMatch are
                // removed from the project query.
                var projectsQuery = new Query(countQuery.Search, countQuery.Filters, countQuery.SortFields.Where(x => x.Field != FieldIdentifier.FieldMatch));
                fieldValues = new PagedCollection<FieldValue>(
                    async (page, cancellationToken) =>
                    {
                        var projectsPage = await getNestedProjects(projectsQuery, page + 1, cancellationToken); // 0 vs 1 offset
                        // Only the items are replaced with the result of HierarchicalizeProjects
                        // for this one page; total count, page size and page number stay as the
                        // server returned them.
                        projectsPage = new ItemPage<Project>(projectsPage.TotalCount, projectsPage.PageSize, projectsPage.PageNumber, NestedProjectsHelper.HierarchicalizeProjects(projectsPage.Items));
                        // A project's count is its views plus its workbooks; for example, 12 views
                        // and 3 workbooks give 15.
                        var filteredValues = projectsPage.Items.Select(item => new FieldValue(item.Identifier, item.Name, item.ViewCount + item.WorkbookCount)).ToList();
                        // TotalCount carries the server's total so later pages are still fetched.
                        return new ItemPage<FieldValue>(projectsPage.TotalCount, projectsPage.PageSize, projectsPage.PageNumber, filteredValues);
                    }
                    );
            }
            else
            {
                // A type restriction found in the query decides which resource type keeps its
                // counts; when none is found, both keep them.
                var vizType = SheetItemQueryHelper.FindSheetItemType(countQuery);
                // If the query targets workbooks, this is false, so view pages are still loaded
                // but TransformFieldValues sets their counts to 0.
                var needFieldValuesForSheets = !vizType.HasValue || vizType == SheetItemType.Sheet;
                var needFieldValuesForWorkbooks = !vizType.HasValue || vizType == SheetItemType.Workbook;

                var sheetFieldValues = new PagedCollection<FieldValue>(
                    async (page, cancellationToken) =>
                    {
                        var fieldValuesPage = await getFieldValues(itemSet, ResourceType.View, fieldIdentifier, countQuery, labelMatchText, page + 1, cancellationToken).ConfigureAwait(false); // 0 vs 1 offset
                        return TransformFieldValues(fieldValuesPage, !needFieldValuesForSheets);
                    }
                    );
                var workbookFieldValues = new PagedCollection<FieldValue>(
                    async (page, cancellationToken) =>
                    {
                        var fieldValuesPage = await getFieldValues(itemSet, ResourceType.Workbook, fieldIdentifier, countQuery, labelMatchText, page + 1, cancellationToken).ConfigureAwait(false); // 0 vs 1 offset
                        return TransformFieldValues(fieldValuesPage, !needFieldValuesForWorkbooks);
                    }
                    );

                // The view and workbook collections are merged in FieldValueComparer order, and
                // Coalesce is then applied with FieldValueEqualityComparer, both using pages of
                // 100.
                fieldValues = sheetFieldValues.Merge(workbookFieldValues, FieldValuesPageSize, FieldValueComparer.Singleton).Coalesce(FieldValuesPageSize, FieldValueEqualityComparer.Singleton);
            }

            return fieldValues;
        }

        #region Implementation details

        /// <summary>
        /// Empty pages and pages whose counts are kept are returned as they are. Only the first
        /// item's Count is checked: if it is null, the page is returned unchanged. Otherwise every
        /// item is rebuilt with count 0, and the page totals and numbering are kept.
        /// </summary>
        private static IPage<FieldValue> TransformFieldValues(ItemPage<FieldValue> fieldValues, bool ignoreCounts)
        {
            if (ignoreCounts && fieldValues.Items.Count > 0)
            {
                if (fieldValues.Items[0].Count != null)
                {
                    var results = fieldValues.Items.Select(fieldValue => new FieldValue(fieldValue.Value, fieldValue.Label, 0)).ToList();

                    return new ItemPage<FieldValue>(fieldValues.TotalCount, fieldValues.PageSize, fieldValues.PageNumber, results);
                }
            }

            return fieldValues;
        }

        /// <summary>
        /// Loader called once per page and resource type, with a 1-based page number.
        /// </summary>
        private readonly Func<SheetItemSet, ResourceType, FieldIdentifier, Query, string, int, CancellationToken, Task<ItemPage<FieldValue>>> getFieldValues;
        private readonly Func<Query, int, CancellationToken, Task<ItemPage<Project>>> getNestedProjects;

        #endregion
    }
}
