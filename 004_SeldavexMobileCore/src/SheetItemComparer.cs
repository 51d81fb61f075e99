/*
 * Builds sort orderings for sheet items from SortField descriptions. Each supported field has one
 * property comparison, wrapped twice in a private comparer that first places null items and then
 * applies the comparison, negating the result for descending order. These ten comparers are
 * created once as statics and reused. A list of sort fields becomes a CompositeComparer over the
 * matching comparers, in list order. Unrecognized fields fall back to
 * Comparer<ISheetItem>.Default.
 */
using Seldavex.Mobile.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seldavex.Mobile.Core
{
    // Comparer for ordering ISheetItem values by arbitrary fields.
    public sealed class SheetItemComparer
    {
        /// <summary>
        /// Keeps null handling and direction apart from the property comparison, so each field
        /// needs only one lambda that may assume both items are non-null.
        /// </summary>
        private sealed class SheetItemByPropertyComparer : IComparer<ISheetItem>
        {
            private readonly bool ascending;
            private readonly Func<ISheetItem, ISheetItem, int> compareProperty;

            public SheetItemByPropertyComparer(bool ascending, Func<ISheetItem, ISheetItem, int> compareProperty)
            {
                this.ascending = ascending;
                this.compareProperty = compareProperty;
            }

            private int CompareAscending(ISheetItem x, ISheetItem y)
            {
                if (x == null || y == null)
                {
                    // Null items sort before valid ones in an ascending list
                    if (x == null && y == null)
                    {
                        return 0;
                    }
                    else if (x != null)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return compareProperty(x, y);
                }
            }

            public int Compare(ISheetItem x, ISheetItem y)
            {
                int ret = CompareAscending(x, y);
                if (!ascending)
                {
                    // Negating the whole result also flips the null rule, so in a descending list
                    // null items come last; a name comparison of -1 becomes 1.
                    ret = ret * -1;
                }
                return ret;
            }
        }

        /// <summary>
        /// The comparison ignores case under the current culture, so "report" and "Report" compare
        /// as 0. string.Compare ranks a null name before any non-null one.
        /// </summary>
        private static Func<ISheetItem, ISheetItem, int> nameComparison =
            (item1, item2) => string.Compare(item1.Name, item2.Name, StringComparison.CurrentCultureIgnoreCase);
        private static IComparer<ISheetItem> nameAscComparer = 
            new SheetItemByPropertyComparer(ascending: true, compareProperty: nameComparison);
        private static IComparer<ISheetItem> nameDescComparer = 
            new SheetItemByPropertyComparer(ascending: false, compareProperty: nameComparison);

        private static Func<ISheetItem, ISheetItem, int> ownerNameComparison =
            (item1, item2) => string.Compare(item1.OwnerName, item2.OwnerName, StringComparison.CurrentCultureIgnoreCase);
        private static IComparer<ISheetItem> ownerAscComparer =
            new SheetItemByPropertyComparer(ascending: true, compareProperty: ownerNameComparison);
        private static IComparer<ISheetItem> ownerDescComparer =
            new SheetItemByPropertyComparer(ascending: false, compareProperty: ownerNameComparison);

        private static Func<ISheetItem, ISheetItem, int> projectNameComparison =
            (item1, item2) => string.Compare(item1.ProjectName, item2.ProjectName, StringComparison.CurrentCultureIgnoreCase);
        private static IComparer<ISheetItem> projectAscComparer =
            new SheetItemByPropertyComparer(ascending: true, compareProperty: projectNameComparison);
        private static IComparer<ISheetItem> projectDescComparer =
            new SheetItemByPropertyComparer(ascending: false, compareProperty: projectNameComparison);

        /// <summary>
        /// Ascending puts the oldest UpdatedAt first; descending puts the most recently modified
        /// item first.
        /// </summary>
        private static Func<ISheetItem, ISheetItem, int> modifiedComparison =
            (item1, item2) => DateTime.Compare(item1.UpdatedAt, item2.UpdatedAt);
        private static IComparer<ISheetItem> modifiedAscComparer =
            new SheetItemByPropertyComparer(ascending: true, compareProperty: modifiedComparison);
        private static IComparer<ISheetItem> modifiedDescComparer =
            new SheetItemByPropertyComparer(ascending: false, compareProperty: modifiedComparison);

        /// <summary>
        /// Only whether an item is a workbook matters. Ascending puts plain sheets before
        /// workbooks, so a sheet against a workbook gives -1, and two items of the same kind tie at
        /// 0.
        /// </summary>
        private static Func<ISheetItem, ISheetItem, int> formatComparison =
            (item1, item2) =>
            {
                if ((item1.IsWorkbook && item2.IsWorkbook) || (!item1.IsWorkbook && !item2.IsWorkbook))
                {
                    return 0;
                }
                else if (!item1.IsWorkbook && item2.IsWorkbook)
                {
                    return -1;
                }
                else if (item1.IsWorkbook && !item2.IsWorkbook)
                {
                    return 1;
                }
                else
                {
                    throw new ArgumentException("item1 or item2 are of unrecongnized type");
                }
            };

        private static IComparer<ISheetItem> formatAscComparer =
            new SheetItemByPropertyComparer(ascending: true, compareProperty: formatComparison);
        private static IComparer<ISheetItem> formatDescComparer =
            new SheetItemByPropertyComparer(ascending: false, compareProperty: formatComparison);

        /// <summary>
        /// Each field's comparer is looked up once, and the list is materialized in the same order
        /// as sortFields. A null list throws from Select.
        /// </summary>
        public static IComparer<ISheetItem> GetComparer(IReadOnlyList<SortField> sortFields)
        {
            return new CompositeComparer<ISheetItem>(
                sortFields.Select(sortField => GetComparer(sortField)).ToList());
        }
    
        public static IComparer<ISheetItem> GetComparer(SortField sortField)
        {
            // Any direction other than Ascending, including unlisted values, selects the
            // descending comparer.
            FieldIdentifier field = sortField.Field;
            SortDirection direction = sortField.Direction;
            switch (field)
            {
                case FieldIdentifier.Name:
                    return (direction == SortDirection.Ascending) ? nameAscComparer : nameDescComparer;

                case FieldIdentifier.OwnerName:
                    return (direction == SortDirection.Ascending) ? ownerAscComparer : ownerDescComparer;
                
                case FieldIdentifier.ProjectName:
                    return (direction == SortDirection.Ascending) ? projectAscComparer : projectDescComparer;
                
                case FieldIdentifier.Format:
                    return (direction == SortDirection.Ascending) ? formatAscComparer : formatDescComparer;

                case FieldIdentifier.Modified:
                    return (direction == SortDirection.Ascending) ? modifiedAscComparer : modifiedDescComparer;
                
                default:
                    // Fields without a case get the default comparer for ISheetItem instead of an
                    // exception.
                    return Comparer<ISheetItem>.Default;
            }
        }
    }
}
