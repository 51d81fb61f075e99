/*
 * Builds an in-memory gallery server model from a JSON file of GalleryWorkbook records. On first
 * access, Workbooks reads the file, turns each record into a Workbook with generated ids, owner,
 * project, dates and size, and caches the result. Users, Projects and Tags are also created on
 * first access and cached. Favorites exposes the same workbook list, while Recents is always
 * empty. Nothing is read again after the first access.
 */
namespace Seldavex.Mobile.Core
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Seldavex.Mobile.Domain;

    using Task = System.Threading.Tasks.Task;

    public sealed class GalleryPortalServerData
    {
        List<User> _users;
        List<Tag> _tags;
        List<Project> _projects;
        List<Workbook> _workbooks;
        readonly int _userCount = 1;
        readonly int _projectCount = 1;

        private IFileFactory fileFactory;

        string jsonDataPath;

        /// <summary>
        /// Only stores the path and the factory; no file is read until Workbooks is first accessed.
        /// </summary>
        public GalleryPortalServerData(string jsonPath, IFileFactory fileFactory)
        {
            if (jsonPath == null)
            {
                throw new ArgumentNullException("jsonPath");
            }
            if (fileFactory == null)
            {
                throw new ArgumentNullException("fileFactory");
            }
            this.jsonDataPath = jsonPath;
            this.fileFactory = fileFactory;

        }

        /// <summary>
        /// This is where to return a list of workbooks for the Gallery Client.
        /// </summary>
        private List<GalleryWorkbook> ReadGalleryWorkbooks()
        {

            var galleryfile = this.fileFactory.GetFile(this.jsonDataPath, CreateOption.Never);
            // A missing file yields an empty list, so Workbooks becomes empty instead of failing.
            if (galleryfile == null)
            {
                return new List<GalleryWorkbook>(); //return no workbooks
            }
            // ReadObject is asynchronous; reading Result blocks until the JSON is deserialized and
            // rethrows any read failure wrapped in an AggregateException.
            var model = galleryfile.ReadObject<List<GalleryWorkbook>>(CancellationToken.None);
            return model.Result;
        }


        public List<Tag> Tags
        {
            get
            {
                if (_tags == null)
                {
                    _tags = new List<Tag>();
                }

                return _tags;
            }
        }

        public List<User> Users
        {
            get
            {
                if (_users == null)
                {
                    _users = CreateUsers();
                }

                return _users;
            }
        }

        public List<Workbook> Workbooks
        {
            get
            {
                if (_workbooks == null)
                {
                    // Users and Tags are read here so they exist before workbooks are built; the
                    // JSON file is read only on this first access.
                    _workbooks = CreateWorkbooks(ReadGalleryWorkbooks(), Users, Tags);
                }

                return _workbooks;
            }
        }

        /// <summary>
        /// Favorites is the whole workbook list, shared with Workbooks rather than copied.
        /// </summary>
        public IReadOnlyList<ISheetItem> Favorites => this.Workbooks;

        /// <summary>
        /// A new empty list on every read, so recents are never kept.
        /// </summary>
        public IReadOnlyList<ISheetItem> Recents => new List<ISheetItem>();

        public List<Project> Projects
        {
            get
            {
                if (_projects == null)
                {
                    _projects = CreateProjects();
                }

                return _projects;
            }
        }

        public List<User> CreateUsers()
        {
            var users = new List<User>(_userCount);
            for (var i = 0; i < _userCount; ++i)
            {
                // Identifiers start at 1 while name suffixes start at 0, so the single user is 1,
                // "TestFirst0 TestLast0".
                users.Add(new User(i + 1, "TestFirst" + i + " TestLast" + i));
            }
            return users;
        }

        public List<Workbook> CreateWorkbooks(List<GalleryWorkbook> galleryWorkbooks, List<User> users, List<Tag> tags)
        {
            var workbooks = new List<Workbook>();

            Random random = new Random();
            for (var index = 0; index < galleryWorkbooks.Count; ++index)
            {
                var galleryWorkbook = galleryWorkbooks[index];
                var workbookName = galleryWorkbook.Name;
                // Workbook ids are 1-based positions in the JSON list; for example, the third
                // record gets "3".
                var workbookId = (index + 1).ToString();
                // GetItem wraps the index by the user count, so with one user every workbook is
                // owned by user 1.
                var user = GetItem(users, index);
                var workbookOwnerId = user.Identifier.ToString();
                var workbookOwnerName = user.DisplayName;
                var workbookTags = new string[] { "" };
                // Random.Next returns its lower bound when both bounds are equal, so with
                // _projectCount at 1 this is always 1. That gives project id "1" and name
                // "Project0", matching the single entry from CreateProjects.
                var projectNumber = random.Next(1, _projectCount);
                var projectId = projectNumber.ToString();
                var projectName = "Project" + (projectNumber - 1);
                var sheets = CreateSheetsForWorkbook(galleryWorkbook, workbookId, workbookOwnerId, workbookOwnerName, projectName, workbookTags, index);
                // ThumbnailUrl is taken from sheets[0], so each record needs at least one sheet.
                // Size cycles in steps of 500: index 0 gives 500, index 999 gives 500000, and
                // index 1000 wraps back to 500.
                var workbook = new Workbook(sheets, workbookTags)
                {
                    Id = workbookId,
                    Name = workbookName,
                    Description = galleryWorkbook.Description,
                    ProjectId = projectId,
                    ProjectName = projectName,
                    OwnerId = workbookOwnerId,
                    OwnerName = workbookOwnerName,
                    CreatedAt = this.DateFromNumber(index),
                    UpdatedAt = this.DateFromNumber(index),
                    Size = ((index % 1000) + 1) * 500,
                    DisplayTabs = true,
                    ThumbnailUrl = sheets[0].ThumbnailUrl
                };
                workbooks.Add(workbook);
            }
            return workbooks;
        }

        private List<Sheet> CreateSheetsForWorkbook(GalleryWorkbook galleryWorkbook, string workbookId, 
            string ownerId, string ownerName, string projectName, IEnumerable<string> workbookTags, int workbookIndex)
        {
            var sheets = new List<Sheet>();

            // Sheets must not be null. Sheet ids restart at "0" in each workbook, so a sheet is
            // identified by its id together with WorkbookId.
            for (var sheetIndex = 0; sheetIndex < galleryWorkbook.Sheets.Count(); ++sheetIndex)
            {
                var gallerySheet = galleryWorkbook.Sheets[sheetIndex];
                var sheet = new Sheet(workbookTags)
                {
                    Id = sheetIndex.ToString(),
                    Name = gallerySheet.Name,
                    Description = galleryWorkbook.Description,
                    CreatedAt = this.DateFromNumber(sheetIndex),
                    UpdatedAt = this.DateFromNumber(sheetIndex),
                    WorkbookId = workbookId,
                    Title = gallerySheet.Name,
                    Path = "Path " + sheetIndex,
                    Index = sheetIndex,
                    OwnerId = ownerId,
                    OwnerName = ownerName,
                    ProjectName = projectName,
                    ThumbnailUrl = gallerySheet.ThumbnailUrl,
                    ViewUrl = gallerySheet.ViewUrl,
                };
                sheets.Add(sheet);
            }
            return sheets;
        }

        public List<Project> CreateProjects()
        {
            var projects = new List<Project>();
            for (var i = 0; i < _projectCount; ++i)
            {
                Int32 identifier = i + 1;
                var name = "Project" + i;

                var project = new Project(identifier, name);
                projects.Add(project);
            }

            return projects;
        }

        private DateTime DateFromNumber(int i)
        {
            // Maps any non-negative number to a valid UTC value, with months 1 to 11, days 1 to 26
            // and hours 1 to 23. For example, 13 gives year 2013, month 3, day 14, hour 14.
            return new DateTime(
                year: (2000 + (i % 14)),
                month: ((i % 11) + 1),
                day: ((i % 26) + 1),
                hour: ((i % 23) + 1),
                minute: 0,
                second: 0,
                kind: DateTimeKind.Utc);
        }

        T GetItem<T>(List<T> items, int i)
        {
            // Cycles through items by index modulo count; for example, index 5 over 2 items picks
            // item 1. An empty list throws DivideByZeroException.
            return items[i % items.Count];
        }
    }
}
