/*
 * Constructor-shaped result types that turn a project listing into domain Project objects.
 * ProjectPageResult first hands any errors to the error mapper, which can throw. It then stores
 * the total count, the more-items flag and the project items. ProjectUser keeps none of its
 * arguments.
 */
using System;
using System.Collections.Generic;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Client.Http.VizPortal;

namespace Seldavex.Mobile.Client
{
    public sealed class ProjectItem
    {
        public Project Project { get; }

        /// <summary>
        /// Only id, name, viewCount, workbookCount and parentProjectId are used; the other
        /// arguments are accepted and ignored.
        /// </summary>
        public ProjectItem(Boolean controlledPermissionsEnabled, String ownerId, String createdAt, Int32? parentProjectId, Boolean topLevelProject, Int32 viewCount, Int32 childProjectCount, Int32 workbookCount, Int32 datasourceCount, String description, String name, String id)
        {
            // Int32.Parse throws on a null or non-numeric id string.
            Project = new Project(Int32.Parse(id), name);
            Project.ViewCount = viewCount;
            Project.WorkbookCount = workbookCount;
            // A null parent project id is stored as 0, e.g. null becomes 0 and 12 stays 12.
            Project.ParentId = parentProjectId.HasValue ? parentProjectId.Value : 0;
        }
    }

    public sealed class ProjectUser
    {
        public ProjectUser(String username, String domainName, Boolean hasServerDisplay, String id, Boolean readOnly, String displayName)
        {
        }
    }

    public class ProjectPageResult : PageResult
    {
        public ProjectPageResult(Int32 totalCount, Boolean moreItems, ProjectItem[] projects, ProjectUser[] users, Error[] errors = null)
        {
            ErrorExtension.ThrowIfPopulated(errors, VizPortalErrorCodeMapper.MapError);
            TotalCount = totalCount;
            MoreItems = moreItems;
            // The users array is not stored, and the projects array is exposed as IReadOnlyList
            // without a copy being made here.
            ProjectItems = projects;
        }

        public Boolean MoreItems { get; }

        public IReadOnlyList<ProjectItem> ProjectItems { get; }
    }
}
