/*
 * Builds a page of sheet items and joins in names. Owners and projects are first resolved onto the
 * workbooks, then the workbooks are copied into the sheets. Reversing this order would give the
 * sheets unresolved names.
 */
using System.Collections.Generic;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class SheetPageResult : PageResult
    {
        public SheetPageResult(int totalCount, bool moreItems, SheetItem[] views, LimitedWorkbookItem[] workbooks, User[] users, Project[] projects, Error[] errors = null)
        {
            errors.ThrowIfPopulated();

            this.TotalCount = totalCount;
            this.MoreItems = moreItems;
            this.SheetItems = views;

            ReferenceResolver.ResolveOwners(workbooks, users);
            ReferenceResolver.ResolveProjects(workbooks, projects);
            ReferenceResolver.ResolveWorkbooks(views, workbooks);
        }

        /// <summary>
        /// Hides the base MoreItems; reading it through a PageResult reference reaches the base
        /// member, which this constructor does not set.
        /// </summary>
        public new bool MoreItems { get; }

        public IReadOnlyList<SheetItem> SheetItems { get; }
    }
}
