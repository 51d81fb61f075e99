/*
 * Lets the user pick one value for a single filter field. It asks the repository for a paged set
 * of that field's values, filtered by the current query and any search text, and pushes each new
 * set through a subject that feeds the collection view model. When an item in that collection is
 * selected, it becomes a FieldValueFilter for the field and is raised on FieldSelected. The
 * constructor publishes the first set straight away, every search-text change publishes a fresh
 * set, and Dispose ends the selection subscription.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
	public class FilterFieldValuesViewModel
	{
		/// <summary>
		/// A plain Subject keeps no earlier value, so a set pushed before anyone subscribes is
		/// lost; that is why the first publish comes after the collection view model is built from
		/// this subject.
		/// </summary>
		readonly ISubject<IPagedCollection<FieldValue>> fieldValuesPagedCollectionSubject = new Subject<IPagedCollection<FieldValue>>();
		readonly ISubject<FieldValueFilter> fieldValueSelected = new Subject<FieldValueFilter>();
		readonly IDisposable fieldValueCollectionSubscription;
		readonly IFieldValuesRepository fieldValuesRepository;
		readonly SheetItemSet currentCollectionType;
		readonly FieldIdentifier currentFilterField;
		readonly Query currentQuery;
		readonly bool supportsFilters;
		/// <summary>
		/// Starts as null, so the first repository query carries no search text until
		/// HandleSearchTextChanged sets one.
		/// </summary>
		string facetSearchText;

		public FilterFieldValuesViewModel(IFieldValuesRepository fieldValuesRepository, SheetItemSet currentCollectionType, FieldIdentifier filterField, Query currentQuery, bool supportsFilters)
		{
			if (fieldValuesRepository == null)
				throw new ArgumentNullException(nameof(fieldValuesRepository));
			this.fieldValuesRepository = fieldValuesRepository;

			if (currentQuery == null)
				throw new ArgumentNullException(nameof(currentQuery));
			this.currentFilterField = filterField;
			this.currentQuery = currentQuery;
			this.currentCollectionType = currentCollectionType;
			this.supportsFilters = supportsFilters;

			FieldValuesCollectionViewModel = new CollectionViewModel<FieldValue>(fieldValuesPagedCollectionSubject.AsObservable());
			fieldValueCollectionSubscription = FieldValuesCollectionViewModel.ItemSelected.Subscribe(FieldValueSelectionHandler);

			// This runs last so that the collection view model and the selection subscription both
			// exist before the first value set is pushed.
			PublishNewFieldValues();
		}

		public void HandleSearchTextChanged(string newSearchText)
		{
			// Every call, including one with an empty or null string, makes a new repository query
			// at once.
			this.facetSearchText = newSearchText;
			PublishNewFieldValues();
		}

		public bool AllowFacetSearch
		{
			get
			{
				// Search is offered only when filters are supported and the field is project name,
				// owner name, label or tag; for example, Format with support on gives false.
				return supportsFilters && (currentFilterField == FieldIdentifier.ProjectName || currentFilterField == FieldIdentifier.OwnerName || currentFilterField == FieldIdentifier.Label || currentFilterField == FieldIdentifier.Tag);
			}
		}

		public IObservable<FieldValueFilter> FieldSelected => fieldValueSelected.AsObservable();

		public ICollectionViewModel<FieldValue> FieldValuesCollectionViewModel { get; private set; }

		private void PublishNewFieldValues()
		{
			// Each call asks the repository for a new paged collection rather than narrowing the
			// previous one.
			var fieldValuesCollection = fieldValuesRepository.GetFieldValues(currentCollectionType, currentFilterField, currentQuery, facetSearchText);
			fieldValuesPagedCollectionSubject.OnNext(fieldValuesCollection);
		}

		private void FieldValueSelectionHandler(ItemSelectedEventArgs<FieldValue> itemSelectedEventArgs)
		{
			var selectedValue = itemSelectedEventArgs.SelectedItem;

			// The filter pairs the field fixed at construction with whichever value the collection
			// reported as selected.
			fieldValueSelected.OnNext(new FieldValueFilter(currentFilterField, selectedValue));
		}

		public void Dispose()
		{
			// After this, selections in the collection no longer reach FieldSelected observers.
			fieldValueCollectionSubscription?.Dispose();
		}
	}
}
