/*
 * A workbook as an ISheetItem that holds its sheets and workbook-only settings. IsWorkbook is
 * always true, and the primary sheet is chosen from the sheets copied at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seldavex.Mobile.Domain
{
    public class Workbook : ISheetItem
    {
        public Workbook(IEnumerable<Sheet> sheets, IEnumerable<string> tags = null)
        {
            if (sheets == null)
            {
                throw new ArgumentNullException(nameof(sheets));
            }

            // Copying into an array fixes the sheet list. A null sequence throws, but an empty one
            // is allowed and leaves PrimarySheet null.
            IReadOnlyList<Sheet> newSheets = sheets.ToArray();
            Sheets = newSheets;

            // Null tags share one empty array; any other tags are copied.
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
        public bool IsWorkbook { get { return true; } }
        #endregion

        #region Workbook Properties
        public bool DisplayTabs { get; set; }
        public string DefaultViewId { get; set; }

        public string ProjectId { get; set; }
        public int Size { get; set; }
        public string RepositoryUrl { get; set; }

        public IReadOnlyList<Sheet> Sheets { get; private set; }
        #endregion

        #region ISheetItem Workbook AddOn
        public Sheet PrimarySheet
        {
            get
            {
                // Prefers the sheet whose Index is 0, then the first sheet in list order, then
                // null when there are none. Example: sheets with Index 2, 0 and 1 give the second
                // one.
                return Sheets.FirstOrDefault(s => s.Index == 0) ?? (Sheets.Count > 0 ? Sheets[0] : null);
            }
        }
        #endregion

        #region Private Property
        readonly static string[] EmptyTags = new string[0];
        #endregion
    }
}
