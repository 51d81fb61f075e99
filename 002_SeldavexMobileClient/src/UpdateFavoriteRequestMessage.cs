using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// A message for requesting the favorite status update for a ISheetItem to be changed or updated.
	/// </summary>
	public sealed class UpdateFavoriteRequestMessage : IRequestMessage
	{
		private readonly ISheetItem sheetItem;
		private readonly bool isFavorite;

		public ISheetItem SheetItem
		{
			get
			{
				return this.sheetItem;
			}
		}

		public bool IsFavorite
		{
			get
			{
				return this.isFavorite;
			}
		}

		/// <summary>
		/// The sheet item is required. isFavorite is the desired new status, true to add it to
		/// favorites and false to remove it.
		/// </summary>
		public UpdateFavoriteRequestMessage(ISheetItem sheetItem, bool isFavorite)
		{
			if (sheetItem == null)
			{
				throw new ArgumentNullException("sheetItem");
			}
			this.sheetItem = sheetItem;
			this.isFavorite = isFavorite;
		}

		public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
		{
			return visitor.Visit(this);
		}
	}
}
