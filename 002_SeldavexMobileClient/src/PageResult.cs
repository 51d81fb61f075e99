namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Represents the result of a request the VizPortal API.
    /// </summary>
    public class PageResult
    {
        #region Public
        /// <summary>
        /// Total count across all pages, not the number of items in this page.
        /// </summary>
        public int TotalCount
        {
            get;
            protected set;
        }

        #endregion
    }
}
