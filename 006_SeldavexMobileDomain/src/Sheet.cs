/*
 * A single sheet as an ISheetItem: it reports itself as not a workbook and as its own primary
 * sheet, and adds its workbook link, title, path, position and view URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seldavex.Mobile.Domain
{
    public class Sheet : ISheetItem
    {
        public Sheet(IEnumerable<string> tags = null)
        {
            // Tags are copied into an array so later changes to the caller's sequence do not show;
            // null tags use one shared empty array.
            Tags = tags == null ? EmptyTags : tags.ToArray();
        }

        #region ISheetItem Properties
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public string OwnerId { get; set; }
        public string OwnerName { get; set; }
        public string ProjectName { get; set; }

        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public DateTime LastAccessedAt { get; set; }

        public IReadOnlyList<string> Tags { get; private set; }

        public string ThumbnailUrl { get; set; }
        public bool IsWorkbook { get { return false; } }
        public Sheet PrimarySheet { get { return this; } }
        #endregion

        #region Sheet Properties
        public string WorkbookId { get; set; }
        public string Title { get; set; }
        public string Path { get; set; }
        /// <summary>
        /// Workbook.PrimarySheet picks the sheet whose Index is 0.
        /// </summary>
        public int Index { get; set; }
        public string ViewUrl { get; set; }
        #endregion

        #region Private Property
        /// <summary>
        /// Shared by every sheet built without tags, so no new empty array is made each time.
        /// </summary>
        readonly static string[] EmptyTags = new string[0];
        #endregion
    }
}
