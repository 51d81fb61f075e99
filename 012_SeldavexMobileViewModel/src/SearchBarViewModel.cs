using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// Manages Query and collection type (favorites/all) UI data.
    /// </summary>
    public class SearchBarViewModel
    {
        /// <summary>
        /// Every setter and filter change pushes a freshly built Query here, so subscribers see
        /// each change even when the resulting Query equals the previous one.
        /// </summary>
        private readonly ISubject<Query> queryChangedSubject = new Subject<Query>();
        private readonly IObservable<SheetItemSet> collectionTypeSubject;

        /// <summary>
        /// The query starts sorted by name, ascending, unless the builder already has a sort.
        /// Filter and unified API support are decided by the properties below, not by the server flags.
        /// </summary>
        public SearchBarViewModel(IObservable<SheetItemSet> collectionType, IQueryBuilder queryBuilder, bool supportsFilters, bool supportsUnifiedApi,
            Func<FieldIdentifier, Query, FilterFieldValuesViewModel> filterFieldValuesViewModelFactory)
        {
            if (collectionType == null)
                throw new ArgumentNullException(nameof(collectionType));
            if (queryBuilder == null)
                throw new ArgumentNullException(nameof(queryBuilder));

            this.collectionTypeSubject = collectionType;
            this.QueryBuilder = queryBuilder;
            this.filterFieldValuesViewModelFactory = filterFieldValuesViewModelFactory;
            this.filters = new List<FieldValueFilter>();
            this.AllSortableFields = new[] { FieldIdentifier.Name, FieldIdentifier.OwnerName, FieldIdentifier.ProjectName, FieldIdentifier.Modified, FieldIdentifier.Format };
            if (queryBuilder.PrimarySortField == null)
                queryBuilder.AddSortField(new SortField(FieldIdentifier.Name, SortDirection.Ascending));
        }

        /// <summary>
        /// Builds the current Query out of changes to the UI data.
        /// </summary>
        public IQueryBuilder QueryBuilder { get; private set; }

        public IReadOnlyList<FieldIdentifier> AllSortableFields { get; private set; }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        public string SearchText
        {
            get { return QueryBuilder.Search; }
            set
            {
                // The builder is updated before the Query is published, so subscribers receive a
                // Query that already contains the new search text.
                QueryBuilder.Search = value;
                queryChangedSubject.OnNext(QueryBuilder.GetQuery());
            }
        }

        /// <summary>
        /// Gets or sets the type of the sort field. If another value is already selected it will be replaced, if null it will be ignored.
        /// </summary>
        public SortField SortField
        {
            get { return QueryBuilder.PrimarySortField; }
            set
            {
                // Passing null leaves the builder's sort unchanged, but a Query is still
                // published.
                QueryBuilder.AddSortField(value);
                queryChangedSubject.OnNext(QueryBuilder.GetQuery());
            }
        }

        private readonly List<FieldValueFilter> filters;

        /// <summary>
        /// Gets the filters for all the fields known to support filtering.
        /// </summary>
        public IReadOnlyList<FieldValueFilter> Filters { get { return filters; } }

        /// <summary>
        /// Gets a value indicating whether the server supports filtering on this ContentType
        /// </summary>
        public bool SupportsFilters {
            // Always false here, whatever the server or content type.
            get { return false; }
        }

        public bool SupportsUnifiedApi {
            get {
                return FeatureFlags.UnifiedSheetsApi;
            }
        }

        /// <summary>
        /// Matches only the exact enum names "Workbook" and "View"; any other text, including a
        /// different letter case, yields null.
        /// </summary>
        private static SheetItemType? GetSheetItemTypeFromFieldValue(string fieldValue)
        {
            SheetItemType? typeResult = null;

            if (fieldValue == SheetItemType.Workbook.ToString())
            {
                typeResult = SheetItemType.Workbook;
            }
            else if (fieldValue == SheetItemType.Sheet.ToString())
            {
                typeResult = SheetItemType.Sheet;
            }

            return typeResult;
        }

        /// <summary>
        /// Returns null for fields not listed and for SheetItemType values that are not recognized,
        /// and callers must handle that null.
        /// </summary>
        private static FilterExpression GetFilterExpression(FieldValueFilter filter)
        {
            FilterExpression filterExpression = null;

            switch (filter.Field)
            {
                case FieldIdentifier.Description:
                case FieldIdentifier.ProjectName:
                case FieldIdentifier.Tag:
                case FieldIdentifier.OwnerName:
                    // Reads FieldValue.Value without a check, so a filter with a null FieldValue
                    // throws here.
                    filterExpression = new StringPropertyFilterExpression(filter.Field, filter.FieldValue.Value);
                    break;
                case FieldIdentifier.Format:
                    SheetItemType? typeResult = GetSheetItemTypeFromFieldValue(filter.FieldValue.Value);

                    if (typeResult != null)
                    {
                        filterExpression = new SheetItemTypeFilterExpression(typeResult.Value);
                    }
                    
                    break;
            }

            return filterExpression;
        }

        /// <summary>
        /// Allows the user to select and apply a filter.
        /// </summary>
        /// <param name="filter"></param>
        public void AddFilter(FieldValueFilter filter)
        {
            if (filter == null)
                throw new ArgumentNullException("filter");

            var filterExpression = GetFilterExpression(filter);

            // An unconvertible filter is rejected before anything is changed, so the list and the
            // builder stay in step.
            if (filterExpression == null)
            {
                throw new ArgumentException("Filter cannot be converted to a FilterExpression", "filter");
            }

            // At most one filter is kept per field. Adding a second filter for the same field
            // replaces the entry in the list, and the builder is told to remove the old
            // expression.
            var existing = filters.FirstOrDefault(existingFilter => existingFilter.Field == filter.Field);
            if (existing != null)
            {
                QueryBuilder.RemoveFilter(GetFilterExpression(existing));
                filters.Remove(existing);
            }

            Analytics.Instance.Track(Marker.SetFilter, new Dictionary<string, string>() { { "Action", "Add" }, { "FilterField", filter.Field.ToString() } });

            filters.Add(filter);
            QueryBuilder.AddFilter(filterExpression);
            queryChangedSubject.OnNext(QueryBuilder.GetQuery());
        }

        /// <summary>
        /// This depends on the builder treating a newly built expression as equal to the one that
        /// was added. If it does not, nothing is removed and no event fires.
        /// </summary>
        void RemoveFilter(FieldValueFilter filter)
        {
            var success = QueryBuilder.RemoveFilter(GetFilterExpression(filter));

            if (success)
            {
                Analytics.Instance.Track(Marker.SetFilter, new Dictionary<string, string>() { { "Action", "Remove" }, { "FilterField", filter.Field.ToString() } });
                filters.Remove(filter);
                queryChangedSubject.OnNext(QueryBuilder.GetQuery());
            }
        }

        /// <summary>
        /// Removes the filter at the given index
        /// </summary>
        public void RemoveFilter(int index)
        {
            // Only the upper bound is checked here. A negative index falls through to the list
            // indexer and throws ArgumentOutOfRangeException there.
            if (index >= Filters.Count)
                throw new ArgumentException("index");

            var current = Filters[index];
            RemoveFilter(current);
        }

        /// <summary>
        /// Gets the filter for field.
        /// </summary>
        /// <param name="field">Field to search for.</param>
        public FieldValueFilter GetFilterForField(FieldIdentifier field)
        {
            return Filters.FirstOrDefault(filter => filter.Field == field);
        }

        /// <summary>
        /// Fires off query changed events.
        /// </summary>
        public IObservable<Query> QueryChanged { get { return queryChangedSubject.AsObservable(); } }

        public SortOptionsViewModel CreateSortOptionsViewModel()
        {
            return new SortOptionsViewModel(AllSortableFields, SortField);
        }

        public FilterFieldValuesViewModel CreateFilterFieldValuesVieModel(FieldIdentifier fieldIdentifier)
        {
            // Throws NullReferenceException while the factory field has not been assigned.
            return filterFieldValuesViewModelFactory.Invoke(fieldIdentifier, QueryBuilder.GetQuery());
        }

        /// <summary>
        /// Fires off events when to the user's CollectionType selection changes. 
        /// </summary>
        public IObservable<SheetItemSet> CollectionTypeSubject { get { return collectionTypeSubject.AsObservable(); } }

        private Func<FieldIdentifier, Query, FilterFieldValuesViewModel> filterFieldValuesViewModelFactory;
    }
}
