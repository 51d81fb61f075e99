namespace Seldavex.Mobile.Client.Http.VizPortal
{
    /// <summary>
    /// An interface for objects that only contain a workbook identifier
    /// and require the client to load the rest of the associated metadata
    /// on-demand.
    /// </summary>
    public interface ILimitedWorkbookReference
    {
        /// <summary>
        /// The id of the workbook.
        /// </summary>
        int WorkbookIdentifier { get; }

        /// <summary>
        /// Supplies the partial workbook metadata loaded for WorkbookIdentifier, completing this
        /// reference on demand.
        /// </summary>
        void SetWorkbook(ILimitedWorkbookItem workbook);

    }
}
