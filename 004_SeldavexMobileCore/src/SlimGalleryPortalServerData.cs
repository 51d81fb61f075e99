/*
 * Builds Workbook and Sheet objects from a gallery JSON file, loaded on first request and then
 * cached. Each workbook and sheet gets the same fixed owner, project and timestamp, and ids
 * derived from its list position. GetWorkbooks is the only entry point, and every call returns the
 * same materialized array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    public sealed class SlimGalleryPortalServerData
    {
        /// <summary>
        /// Wrapping a Task in Lazy means the file is read and converted once, on the first
        /// GetWorkbooks call; every later caller awaits the same task, including a faulted one.
        /// </summary>
        private readonly Lazy<Task<IReadOnlyList<Workbook>>> workbookTask;

        public SlimGalleryPortalServerData(Func<IFile> getJsonDataFile)
        {
            // Checked here because the delegate is not invoked until the first GetWorkbooks call.
            if (getJsonDataFile == null)
            {
                throw new ArgumentNullException(nameof(getJsonDataFile));
            }

            this.workbookTask = new Lazy<Task<IReadOnlyList<Workbook>>>(async () =>
            {
                // The file delegate runs inside the lazy task, on the first GetWorkbooks call.
                var galleryWorkbooks = await getJsonDataFile().ReadObject<List<GalleryWorkbook>>().ConfigureAwait(false);
                // ToArray runs the workbook iterator to the end, so all workbooks are built once
                // inside the cached task.
                return this.CreateWorkbooks(galleryWorkbooks).ToArray();
            });
        }

        public async Task<IReadOnlyList<Workbook>> GetWorkbooks()
        {
            return await workbookTask.Value.ConfigureAwait(false);
        }

        private IEnumerable<Workbook> CreateWorkbooks(IReadOnlyList<GalleryWorkbook> galleryWorkbooks)
        {
            // One fixed local timestamp serves as both created and updated time for every workbook
            // and sheet.
            var timestamp = new DateTime(2014, 3, 10, 0, 0, 0, DateTimeKind.Local);
            var ownerId = "1";
            var ownerName = "GalleryUser";
            var projectId = "1";
            var projectName = "Gallery Project";
            for (var workbookIndex = 0; workbookIndex < galleryWorkbooks.Count; ++workbookIndex)
            {
                var galleryWorkbook = galleryWorkbooks[workbookIndex];
                var name = galleryWorkbook.Name;
                // Workbook ids are 1-based: the third JSON entry becomes "3".
                var id = (workbookIndex + 1).ToString(CultureInfo.InvariantCulture);
                var sheets = this.CreateSheetsForWorkbook(galleryWorkbook, id, ownerId, ownerName, projectName, timestamp);

                // ThumbnailUrl is taken from the first sheet, so each gallery workbook needs at
                // least one sheet or this line throws.
                yield return new Workbook(sheets)
                {
                    Id =  id,
                    Name = name,
                    Description = galleryWorkbook.Description,
                    ProjectId = projectId,
                    ProjectName = projectName,
                    OwnerId = ownerId,
                    OwnerName = ownerName,
                    CreatedAt = timestamp,
                    UpdatedAt = timestamp,
                    Size = 1,
                    DisplayTabs = true,
                    ThumbnailUrl = galleryWorkbook.Sheets[0].ThumbnailUrl,
                };
            }
        }

        private IEnumerable<Sheet> CreateSheetsForWorkbook(
            GalleryWorkbook galleryWorkbook,
            string workbookId,
            string ownerId,
            string ownerName,
            string projectName,
            DateTime timestamp)
        {
            for (var sheetIndex = 0; sheetIndex < galleryWorkbook.Sheets.Count(); ++sheetIndex)
            {
                var gallerySheet = galleryWorkbook.Sheets[sheetIndex];
                // Sheet ids are 0-based within each workbook: the first sheet is "0" with Path
                // "Path 0".
                var sheetId = sheetIndex.ToString(CultureInfo.InvariantCulture);
                // Sheets take the workbook's description, not a per-sheet one.
                yield return new Sheet(null)
                {
                    Id = sheetId,
                    Name = gallerySheet.Name,
                    Description = galleryWorkbook.Description,
                    CreatedAt = timestamp,
                    UpdatedAt = timestamp,
                    WorkbookId = workbookId,
                    Title = gallerySheet.Name,
                    Path = "Path " + sheetId,
                    Index = sheetIndex,
                    OwnerId = ownerId,
                    OwnerName = ownerName,
                    ProjectName = projectName,
                    ThumbnailUrl = gallerySheet.ThumbnailUrl,
                    ViewUrl = gallerySheet.ViewUrl,
                };
            }
        }
    }
}
