/*
 * Builds a domain Sheet from one view record. It exposes the Sheet so ReferenceResolver can copy
 * owner and project names from its workbook, and so recent-access times can be set.
 */
using System;
using System.Globalization;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class SheetItem : ILimitedWorkbookReference, IRecentSheetItem
    {
        public SheetItem(string name, string id, string path, int index, string[] tags, string updatedAt, string workbookId, string thumbnailUrl)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            // workbookId must be integer text or int.Parse throws; the same value is also kept as
            // a string on the Sheet.
            this.WorkbookIdentifier = int.Parse(workbookId, CultureInfo.InvariantCulture);
            // RoundtripKind keeps the time's kind: a trailing Z gives UTC, an offset gives local
            // time, and neither gives an unspecified kind. A null or unparsable updatedAt throws.
            this.Sheet = new Sheet(tags)
            {
                Name = name,
                Id = id,
                Path = path,
                Index = index,
                UpdatedAt = DateTime.Parse(updatedAt, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                OwnerId = string.Empty,
                OwnerName = string.Empty,
                ProjectName = string.Empty,
                WorkbookId = workbookId,
                ThumbnailUrl = thumbnailUrl,
                ViewUrl = MetadataUrlHelper.CreateViewSheetRelativeUrl(path)
            };
        }

        public Sheet Sheet { get; }
        public int WorkbookIdentifier { get; }
        public void SetWorkbook(ILimitedWorkbookItem workbook)
        {
            if (workbook != null)
            {
                // A null owner id becomes an empty string, and 7 becomes "7". Names are copied as
                // they are, so an unresolved workbook replaces the empty defaults with null.
                this.Sheet.OwnerId = workbook.OwnerIdentifier?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
                this.Sheet.OwnerName = workbook.OwnerName;
                this.Sheet.ProjectName = workbook.ProjectName;
            }
        }

        public DateTime LastAccessedAt
        {
            get { return Sheet.LastAccessedAt; }
            set { Sheet.LastAccessedAt = value; }
        }
    }
}
