/*
 * Treats sheet items as equal when they share both kind and id.
 */
namespace Seldavex.Mobile.Core
{
    using System;
    using System.Collections.Generic;
    using Domain;

    public class SheetItemEqualityComparer : IEqualityComparer<ISheetItem>
    {
        public static readonly SheetItemEqualityComparer Singleton = new SheetItemEqualityComparer();

        private SheetItemEqualityComparer()
        {
            
        }

        #region Implmentation of IEqualityComparer<in ISheetItem>

        public bool Equals(ISheetItem x, ISheetItem y)
        {
            if (x != null && y != null)
            {
                // Ids compare ordinally and case-sensitively, and a workbook and a worksheet with
                // the same id differ. Null equals only null.
                return ReferenceEquals(x, y) || (x.IsWorkbook == y.IsWorkbook && String.Equals(x.Id, y.Id, StringComparison.Ordinal));
            }
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(ISheetItem obj)
        {
            // Hashes the same two fields that Equals uses, so equal items hash alike.
            return Tuple.Create(obj.Id, obj.IsWorkbook).GetHashCode();
        }

        #endregion
    }
}
