using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// Class managing the ViewModel for sorting options.
    /// </summary>
    public class SortOptionsViewModel
    {
        readonly IReadOnlyList<FieldIdentifier> allSortableFields;
        readonly ISubject<SortField> sortFieldChangedSubject = new Subject<SortField>();
        SortField sortField;

        public SortOptionsViewModel(IEnumerable<FieldIdentifier> allSortableFields, SortField initialSortField)
        {
            if (allSortableFields == null)
                throw new ArgumentNullException("allSortableFields");

            if (initialSortField == null)
                throw new ArgumentNullException("initialSortField");

            // The fields are copied into an array so that later changes to the caller's sequence
            // don't affect this list.
            this.allSortableFields = allSortableFields.ToArray();
            this.sortField = initialSortField;
        }

        public IReadOnlyList<FieldIdentifier> AllSortableFields { get { return allSortableFields; } }

        // Called by platforms when a selection is made in the field section of sort options
        public void SetSortField(FieldIdentifier field)
        {
            // The row is computed for the new field but against the current direction, then mapped
            // back through the current field's row layout. For example, switching from Name
            // Descending (row 0) to Owner maps row 0 to Ascending.
            var newlySelectedFieldRow = SelectedRowInDirectionSection(field);
            var newDirection = GetDirectionFromRow(newlySelectedFieldRow);
            SortField = new SortField(field, newDirection);
        }

        // Called by platforms when a selection is made in the direction section of sort options
        public void SetSortDirection(SortDirection direction)
        {
            var currentlySelectedField = this.sortField.Field; 
            SortField = new SortField(currentlySelectedField, direction);
        }

        /// <summary>
        /// Currently selected sort field and direction. 
        /// </summary>
        public SortField SortField
        {
            get { return sortField; }

            private set
            {
                // Setting an equal value is a no-op, so there is no analytics event and no
                // SortChanged notification. This relies on SortField implementing value equality.
                if (!sortField.Equals(value))
                {
                    Analytics.Instance.Track(Marker.SetSort, new Dictionary<string, string>() { { "Field", value.Field.ToString()}, { "Direction", value.Direction.ToString() } });

                    sortField = value;
                    sortFieldChangedSubject.OnNext(sortField);
                }
            }
        }

        // Does the mapping of row in the direction section to the corresponding sort direction
        public SortDirection GetDirectionFromRow(int rowIndex)
        {
            // If alpha ordering, true is the "Z-A" direction
            if (SortField.Field == FieldIdentifier.Name)
            {
                // For Name, row 0 means Descending, which is the reverse of the mapping for every
                // other field.
                return (rowIndex == 0 ? SortDirection.Descending : SortDirection.Ascending); 
            }

            return (rowIndex == 0 ? SortDirection.Ascending : SortDirection.Descending);
        }

        /// <summary>
        /// Gets the row that should be selected in the direction section.
        /// </summary>
        /// <returns>0 or 1, the row matching the current sort direction.</returns>
        public int SelectedRowInDirectionSection(FieldIdentifier fieldSelected)
        {
            if (fieldSelected == FieldIdentifier.Name)
            {
                if (SortField.Direction != SortDirection.Ascending)
                {
                    return 0;
                }

                return 1;
            }

            // This must stay the inverse of GetDirectionFromRow for the same field, or the
            // selected row and the applied direction will disagree.
            if (SortField.Direction == SortDirection.Descending)
            {
                return 1;
            }

            return 0;
        }

        public IObservable<SortField> SortChanged { get { return sortFieldChangedSubject.AsObservable(); } }

    }
}
