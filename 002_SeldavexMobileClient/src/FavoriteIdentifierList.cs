/*
 * Holds two sets of integer sheet ids, one for workbooks and one for views, copied from the given
 * sequences. An item's favorite status is read or changed in the set picked by its IsWorkbook
 * flag, after its string Id is parsed to an int, and one lock guards every set access.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
	public sealed class FavoriteIdentifierList : IFavoriteIdentifierList
	{
		private readonly HashSet<int> workbookIdentifiers;
		private readonly HashSet<int> viewIdentifiers;
		private readonly object lockObject = new object();

		public FavoriteIdentifierList(IEnumerable<int> workbookIdentifiers, IEnumerable<int> viewIdentifiers)
		{
			if (workbookIdentifiers == null)
			{
				throw new ArgumentNullException("workbookIdentifiers");
			}
			if (viewIdentifiers == null)
			{
				throw new ArgumentNullException("viewIdentifiers");
			}
			this.workbookIdentifiers = new HashSet<int>(workbookIdentifiers);
			this.viewIdentifiers = new HashSet<int>(viewIdentifiers);
		}

		public bool IsFavorite(ISheetItem sheetItem)
		{
			if (sheetItem == null)
			{
				throw new ArgumentNullException("sheetItem");
			}

			// Because the sets are separate, the same number can be a favorite workbook but not a
			// favorite view.
			var set = sheetItem.IsWorkbook ? workbookIdentifiers : viewIdentifiers;
			var sheetId = GetSheetItemId(sheetItem);

			lock (this.lockObject)
			{
				return set.Contains(sheetId);
			}
		}

		public void SetFavoriteStatus(ISheetItem sheetItem, bool isFavorite)
		{
			var set = sheetItem.IsWorkbook ? workbookIdentifiers : viewIdentifiers;
			var sheetId = GetSheetItemId(sheetItem);

			lock (this.lockObject)
			{
				if (isFavorite)
				{
					set.Add(sheetId);
					return;
				}
				set.Remove(sheetId);
			}
		}

		private static int GetSheetItemId(ISheetItem sheetItem)
		{
			// Parsing uses the invariant culture and allows an optional sign, so "42" gives 42; a
			// non-numeric or out-of-range Id throws.
			return Int32.Parse(sheetItem.Id, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}
	}
}
