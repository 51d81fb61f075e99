/*
 * Backs a list of filter fields, giving each field's display label and its active filter, if there
 * is one. It removes an active filter by passing that filter's position in the current-filter list
 * to a callback supplied by the caller. Both lists are kept by reference and are not copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.ViewModel
{
	public class FilterFieldsViewModel
	{
		private readonly IReadOnlyList<FieldValueFilter> currentFilters;
		private readonly Action<int> removeFilterAction;

		public FilterFieldsViewModel(IReadOnlyList<FieldIdentifier> filterFields, IReadOnlyList<FieldValueFilter> currentFilters, Action<int> removeFilterAction)
		{
			if (filterFields == null)
				throw new ArgumentNullException(nameof(filterFields));
			if (currentFilters == null)
				throw new ArgumentNullException(nameof(currentFilters));
			if (removeFilterAction == null)
				throw new ArgumentNullException(nameof(removeFilterAction));

			this.FilterFields = filterFields;
			this.currentFilters = currentFilters;
			this.removeFilterAction = removeFilterAction;
		}

		public IReadOnlyList<FieldIdentifier> FilterFields { get; }

		/// <summary>
		/// Passes the index of the first equal filter to the callback and returns true; for
		/// example, a match at position 2 calls removeFilterAction(2). If nothing matches, the
		/// callback is not called and the method returns false.
		/// </summary>
		public bool DeleteFilter(FieldValueFilter filter)
		{
			// With only 4 possible filters, best just to loop through and 
			// use Object.Equals() comparison on the filter.
			for (int i = 0; i < currentFilters.Count; i++)
			{
				if (currentFilters[i].Equals(filter))
				{
					removeFilterAction.Invoke(i);
					return true;
				}
			}
			return false;
		}

		public FieldValueFilter GetFilterForField(int index)
		{
			if (index < 0 || index >= FilterFields.Count)
				throw new ArgumentOutOfRangeException(nameof(index), index, "Invalid index for field list");

			var field = FilterFields[index];

			// Yields the default value when no current filter targets this field; if several do,
			// the first in list order wins.
			return currentFilters.FirstOrDefault(filter => filter.Field == field);
		}

		public string GetFieldLabel(int index)
		{
			// The index is not checked here; it goes straight to the list indexer.
			var field = FilterFields[index];

			switch (field)
			{
				case FieldIdentifier.OwnerName:
					return Strings.OwnerFieldTitle;
				case FieldIdentifier.ProjectName:
					return Strings.ProjectFieldTitle;
				case FieldIdentifier.Format:
					return Strings.FormatFilterPopoverTitle;
				case FieldIdentifier.Tag:
					return Strings.TagFieldTitle;
				default:
					// Any field without a case above, Label among them, ends up here and throws.
					throw new NotSupportedException($"Unsupported field identifier: {field}");
			}
		}
	}
}
