/*
 * Builds one page of unified browse results. Server errors go to ThrowIfPopulated first; workbooks
 * are then linked to owners and projects and views to workbooks, before recents, workbooks and
 * views are merged into SheetItems, with TotalCount kept as sent.
 */
using System.Collections.Generic;
using Seldavex.Mobile.Domain;
using User = Seldavex.Mobile.Domain.User;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public class UnifiedPageResult : PageResult
    {
        public UnifiedPageResult(int totalCount, AccessData[] recents, SheetItem[] views, WorkbookItem[] workbooks, User[] users, Project[] projects, Error[] errors = null)
        {
            errors.ThrowIfPopulated();
            TotalCount = totalCount;

            ReferenceResolver.ResolveOwners(workbooks, users);
            ReferenceResolver.ResolveProjects(workbooks, projects);
            ReferenceResolver.ResolveWorkbooks(views, workbooks);

            SheetItems = ReferenceResolver.ResolveUnifiedAccessData(recents, workbooks, views);
        }

        public IReadOnlyList<ISheetItem> SheetItems { get; }
    }
}
