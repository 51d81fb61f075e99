using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    /// <summary>
    /// Defines an item representing a workbook with a partial set of metadata -- sufficient to display a reference
    /// to the workbook but not sufficient to download and display the contents of the workbook.  This is typically
    /// displayed in the favorites tree as a representation of a workbook that should not be opened.
    /// </summary>
    public interface ILimitedWorkbookItem  :  IOwnerReference, IProjectReference
    {
        /// <summary>
        /// Identifies the workbook.  Since this item is hidden, the title may be the only disambiguation available.
        /// </summary>
        int WorkbookIdentifier { get; }

        /// <summary>
        /// The user name of the owner of the workbook.  Since this item is hidden, the owner may be the only disambiguation available.
        /// </summary>
        string OwnerName { get; }

        /// <summary>
        /// Provides the name of the project containing the hidden workbook.  Since this item is hidden, the title may be the only disambiguation available.
        /// </summary>
        string ProjectName { get; }

    }
}
