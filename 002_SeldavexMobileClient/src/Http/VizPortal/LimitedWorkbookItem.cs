/*
 * Holds a workbook's numeric id, owner id and project id as reference keys. ReferenceResolver
 * later fills in the owner and project names through SetOwner and SetProject.
 */
using System.Globalization;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public class LimitedWorkbookItem : ILimitedWorkbookItem, IOwnerReference, IProjectReference
    {
        public LimitedWorkbookItem(string id, string ownerId, string projectId)
        {
            // int.Parse throws for a null or non-numeric string, so each of the three ids must be
            // integer text such as "42".
            this.WorkbookIdentifier = int.Parse(id, CultureInfo.InvariantCulture);
            this.OwnerIdentifier = int.Parse(ownerId, CultureInfo.InvariantCulture);
            this.ProjectIdentifier = int.Parse(projectId, CultureInfo.InvariantCulture);
        }

        public int WorkbookIdentifier { get; }
        /// <summary>
        /// Names stay null until they are resolved; a null owner or project leaves the current name
        /// unchanged.
        /// </summary>
        public string OwnerName { get; private set; }
        public string ProjectName { get; private set; }

        public int? OwnerIdentifier { get; }
        public void SetOwner(User owner)
        {
            if (owner != null)
            {
                this.OwnerName = owner.DisplayName;
            }
        }

        public int ProjectIdentifier { get; }
        public void SetProject(Project project)
        {
            if (project != null)
            {
                this.ProjectName = project.Name;
            }
        }
    }
}
