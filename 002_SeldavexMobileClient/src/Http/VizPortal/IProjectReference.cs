using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    /// <summary>
    /// An interface for objects that only contain a project identifier
    /// and require the client to load the rest of the associated metadata
    /// on-demand.
    /// </summary>
    public interface IProjectReference
    {
        /// <summary>
        /// The id of the underlying project object.
        /// </summary>
        int ProjectIdentifier { get; }

        /// <summary>
        /// Sets the underlying project object.
        /// </summary>
        /// <param name="project">The project object.</param>
        void SetProject(Project project);
    }
}
