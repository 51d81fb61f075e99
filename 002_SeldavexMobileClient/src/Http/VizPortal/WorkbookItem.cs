/*
 * Builds a domain Workbook from one workbook record, with a single default sheet made from the
 * default view. It lets ReferenceResolver fill in owner and project names, and lets recent-access
 * times be set. Owner names, project names and last-access times are read and written through the
 * inner Workbook, so changes made through this item show on it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class WorkbookItem : ILimitedWorkbookItem, IOwnerReference, IProjectReference, IRecentSheetItem
    {
        public WorkbookItem(string name, string id, string[] tags, bool displayTabs, string updatedAt, string ownerId, string projectId,
            string repositoryUrl, string thumbnailUrl, string defaultViewId, string defaultViewUrl)
        {
            // Owner and project ids must be integer text or int.Parse throws, so OwnerIdentifier
            // is never null for this type.
            this.OwnerIdentifier = int.Parse(ownerId, CultureInfo.InvariantCulture);
            this.ProjectIdentifier = int.Parse(projectId, CultureInfo.InvariantCulture);

            // The default sheet has no tags and takes the workbook's name. A null defaultViewUrl
            // makes CreateViewSheetRelativeUrl throw ArgumentNullException.
            var defaultSheet = new Sheet(null)
            {
                Id = defaultViewId,
                Name = name,
                WorkbookId = id,
                Path = defaultViewUrl,
                ThumbnailUrl = thumbnailUrl,
                ViewUrl = MetadataUrlHelper.CreateViewSheetRelativeUrl(defaultViewUrl)
            };
            IEnumerable<Sheet> sheets = new[] { defaultSheet };

            Workbook = new Workbook(sheets, tags)
            {
                Name = name,
                Id = id,
                DisplayTabs = displayTabs,
                UpdatedAt = DateTime.Parse(updatedAt, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                OwnerId = ownerId,
                ProjectId = projectId,
                RepositoryUrl = repositoryUrl,
                ThumbnailUrl = thumbnailUrl,
                OwnerName = string.Empty,
                ProjectName = string.Empty
            };
        }

        public Workbook Workbook { get; }
        /// <summary>
        /// Parsed from Workbook.Id on every read, so a non-numeric id fails when this is read, for
        /// example while ReferenceResolver indexes workbooks, not in the constructor.
        /// </summary>
        public int WorkbookIdentifier => int.Parse(Workbook.Id, CultureInfo.InvariantCulture);
        public string OwnerName => Workbook.OwnerName;
        public string ProjectName => Workbook.ProjectName;

        public int? OwnerIdentifier { get; }
        public void SetOwner(User owner)
        {
            if (owner != null)
            {
                Workbook.OwnerName = owner.DisplayName;
            }
        }

        public int ProjectIdentifier { get; }
        public void SetProject(Project project)
        {
            if (project != null)
            {
                Workbook.ProjectName = project.Name;
            }
        }

        public DateTime LastAccessedAt
        {
            get { return Workbook.LastAccessedAt; }
            set { Workbook.LastAccessedAt = value; }
        }
    }
}
