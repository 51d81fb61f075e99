using Seldavex.Mobile.Domain;


namespace Seldavex.Mobile.Client
{
	public static class ISheetItemExtensions
	{
		/// <summary>
		/// Anything not a workbook is reported as a view.
		/// </summary>
		public static string GetObjectType (this ISheetItem sheetItem)
		{
			if (!sheetItem.IsWorkbook) {
				return ResourceType.View.ToJsonString ();
			} else {
				return ResourceType.Workbook.ToJsonString ();
			}
		}
	}
}
