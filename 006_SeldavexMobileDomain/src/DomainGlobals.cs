using System;

namespace Seldavex.Mobile.Domain
{
	/// <summary>
	/// Enum for specifying the kinds of sheet items in a set.
	/// </summary>
	public enum SheetItemSet
	{
		Favorites,
		Recents,
		All
	}

	/// <summary>
	/// Enum for specifying the kinds of sheet items.
	/// </summary>
	public enum SheetItemType
	{
		Sheet,
		Workbook
	}

	/// <summary>
	/// Enum for specifying the kinds of images related to sheet items.
	/// </summary>
	public enum ImageType
	{
		/// <summary>
		/// Undefined comes first so that default(ImageType) is Undefined rather than a real image
		/// kind.
		/// </summary>
		Undefined,
		Image,
		Thumbnail,
	}

	/// <summary>
	/// No values are assigned, so each member's number follows declaration order; reordering
	/// changes the numbers of stored or compared values.
	/// </summary>
	public enum SortDirection
	{
		Ascending,
		Descending,
	}

	public enum Operator
	{
        Equal,
        Has,
        LessThanOrEqual,
        LessThan,
        GreaterThanOrEqual,
        GreaterThan
	}

    public enum ResourceType
    {
        View,
        Workbook,
        Unknown
    }
}
