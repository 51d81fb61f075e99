/*
 * Joins page data by id. Owners and projects are looked up by each item's reference id and pushed
 * into it, and workbooks are pushed into the sheets that point to them. Access records are matched
 * to workbooks or sheets to build a recently-accessed list. Each method indexes the lookup array
 * in a dictionary once and then walks the items.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public static class ReferenceResolver
    {
        public static void ResolveOwners(IOwnerReference[] items, User[] users)
        {
            // Nothing happens when either array is null or empty; an item without a matching user
            // keeps its current owner name.
            if (users == null || users.Length < 1 || items == null || items.Length < 1)
                return;

            // ToDictionary throws ArgumentException if two users share an Identifier, as the
            // project and workbook lookups below do for their own duplicate ids.
            var usersDictionary = users.ToDictionary(user => user.Identifier);

            User owner;
            foreach (var item in items)
            {
                if (item.OwnerIdentifier == null)
                {
                    continue;
                }

                if (usersDictionary.TryGetValue(item.OwnerIdentifier.Value, out owner))
                {
                    item.SetOwner(owner);
                }
            }
        }

        public static void ResolveProjects(IProjectReference[] items, Project[] projects)
        {
            if (projects == null || projects.Length < 1 || items == null || items.Length < 1)
                return;

            var projectsDictionary = projects.ToDictionary(project => project.Identifier);

            Project project;
            foreach (var item in items)
            {
                if (projectsDictionary.TryGetValue(item.ProjectIdentifier, out project))
                {
                    item.SetProject(project);
                }
            }
        }

        public static void ResolveWorkbooks(ILimitedWorkbookReference[] items, ILimitedWorkbookItem[] workbooks)
        {
            if (workbooks == null || workbooks.Length < 1 || items == null || items.Length < 1)
                return;

            // WorkbookIdentifier is read once per workbook while indexing; for a WorkbookItem,
            // that read parses the workbook's Id string.
            var workbookDictionary = workbooks.ToDictionary(workbook => workbook.WorkbookIdentifier);

            ILimitedWorkbookItem workbook;
            foreach (var item in items)
            {
                if (workbookDictionary.TryGetValue(item.WorkbookIdentifier, out workbook))
                {
                    item.SetWorkbook(workbook);
                }
            }
        }

        public static List<ISheetItem> ResolveUnifiedAccessData(AccessData[] accessDatas,
                                                                        WorkbookItem[] workbooks,
                                                                        SheetItem[] sheets)
        {
            // A null access array throws, while a null workbook or sheet array only leaves that
            // lookup empty.
            if (accessDatas == null)
                throw new ArgumentException(nameof(accessDatas));

            var workbookDict = new Dictionary<int, ISheetItem>();
            var sheetDict = new Dictionary<int, ISheetItem>();

            if (workbooks != null)
            {
                foreach (var workbook in workbooks)
                {
                    // Dictionary.Add throws on a duplicate id. The stored values are the inner
                    // Workbook and Sheet objects, not the wrapper items.
                    workbookDict.Add(workbook.WorkbookIdentifier, workbook.Workbook);
                }
            }

            if (sheets != null)
            {
                foreach (var sheet in sheets)
                {
                    var sheetId = int.Parse(sheet.Sheet.Id, CultureInfo.InvariantCulture);
                    sheetDict.Add(sheetId, sheet.Sheet);
                }
            }

            var list = new List<ISheetItem>();
            ISheetItem item;

            var accessDataList = accessDatas;
            foreach (var access in accessDataList)
            {
                // Only an exact, case-sensitive "workbook" type uses the workbook lookup; any
                // other type is looked up among the sheets.
                var type = access.ObjectType.Equals("workbook") ? workbookDict : sheetDict;
                if (type.TryGetValue(access.ObjectId, out item))
                {
                    // The list follows the order of the access records, so records (workbook 5,
                    // view 9) give [workbook 5, sheet 9]. A repeated record adds the same object
                    // twice, and its LastAccessedAt ends up as the later record's time.
                    item.LastAccessedAt = access.LastAccessedAt;
                    list.Add(item);
                }
            }

            return list;
        }
    }
}
