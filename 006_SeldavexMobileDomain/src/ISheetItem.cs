/*
 * Common shape of sheets and workbooks: settable metadata, read-only tags, a workbook flag and a
 * primary sheet.
 */
using System;
using System.Collections.Generic;

namespace Seldavex.Mobile.Domain
{
    public interface ISheetItem
    {
        #region (GET/SET) Properties
        string Id { get; set; }
        string Name { get; set; }
        string Description { get; set; }

        string OwnerId { get; set; }
        string OwnerName { get; set; }
        string ProjectName { get; set; }

        DateTime CreatedAt { get; set; }
        DateTime UpdatedAt { get; set; }
        DateTime LastAccessedAt { get; set; }

        IReadOnlyList<string> Tags { get; }

        // Thumbnail URL
        string ThumbnailUrl { get; set; }
        #endregion

        #region (GET) Properties
        bool IsWorkbook { get; }

        /// <summary>
        /// A Sheet returns itself; a Workbook returns its sheet with Index 0, else its first sheet.
        /// </summary>
        Sheet PrimarySheet { get; }
        #endregion
    }
}
