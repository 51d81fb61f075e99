namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Reflects the capabilities of a server portal.
    /// </summary>
    public interface IServerPortalCapabilities
    {
        /// <summary>
        /// Gets a value indicating whether this server can be queried for sheet images;
        /// all modern (9.0 and later) servers should be able.
        /// </summary>
        /// <value><c>true</c> if sheet images; otherwise, <c>false</c>.</value>
        bool SheetImages { get; }

        /// <summary>
        /// Gets a value indicating whether sheets can be filtered (in the client's UI).
        /// </summary>
        bool Filters { get; }

        /// <summary>
        /// Gets a value indicating whether this server supports the unified APIs.
        /// </summary>
        bool UnifiedApi { get; }

        /// <summary>
        /// Gets a value indicating whether offline viz is supported.
        /// </summary>
        bool OfflineViz { get; }

        /// <summary>
        /// Gets a value indicating whether offline viz without overlays is supported.
        /// </summary>
        bool OfflineVizWithoutOverlay { get; }

        /// <summary>
        /// Gets a value indicating whether the server supports nested projects.
        /// </summary>
        bool NestedProjects { get; }


    }
}
