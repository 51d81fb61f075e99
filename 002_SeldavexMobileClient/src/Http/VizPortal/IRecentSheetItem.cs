using System;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    /// <summary>
    /// Defines IRecentSheetItem
    /// </summary>
    public interface IRecentSheetItem
    {
        /// <summary>
        /// Gets or Set UTC datetime when sheet was last accessed
        /// </summary>
        DateTime LastAccessedAt { get; set; }
        
    }
}
