/*
 * Builds a page of workbook items after checking server errors, then resolves each workbook's
 * owner and project names from the users and projects sent with it.
 */
using System.Collections.Generic;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class WorkbookPageResult : PageResult
    {
        public WorkbookPageResult(int totalCount, bool moreItems, WorkbookItem[] workbooks, User[] users, Project[] projects, Error[] errors = null)
        {
            errors.ThrowIfPopulated();

            this.TotalCount = totalCount;
            this.MoreItems = moreItems;
            this.WorkbookItems = workbooks;

            ReferenceResolver.ResolveOwners(workbooks, users);
            ReferenceResolver.ResolveProjects(workbooks, projects);
        }

        /// <summary>
        /// Hides the base MoreItems in the same way as SheetPageResult does.
        /// </summary>
        public new bool MoreItems { get; }
        public IReadOnlyList<WorkbookItem> WorkbookItems { get; }
    }
}
