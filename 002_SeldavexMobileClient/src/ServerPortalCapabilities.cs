using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;


namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Concrete implementation of IServerPortalCapabilities.
    /// </summary>
    public sealed class ServerPortalCapabilities : IServerPortalCapabilities
    {
        /// Constructor
        public ServerPortalCapabilities(bool supportsSheetImages, bool supportsFilters, bool supportsUnifiedApi, bool supportsOfflineViz,
            bool supportsOfflineVizWithoutOverlay, bool supportsNestedProjects)
        {
            // Each flag is fixed when the object is built and never changes afterwards.
            SheetImages = supportsSheetImages;

            Filters = supportsFilters;

            UnifiedApi = supportsUnifiedApi;

            OfflineViz = supportsOfflineViz;

            OfflineVizWithoutOverlay = supportsOfflineVizWithoutOverlay;

            NestedProjects = supportsNestedProjects;
        }
        
        /// True if the server supports sheet image thumbnails
        public bool SheetImages { get; }

        /// True if the server supports filters
        public bool Filters { get; }

        /// True if the server supports the Unified API
        public bool UnifiedApi { get; }

        /// True if the server supports offline viz
        public bool OfflineViz { get; }

        /// True if the server supports offline viz without overlay
        public bool OfflineVizWithoutOverlay { get; }

        /// True if the server supports the Nested Projects feature flag
        public bool NestedProjects { get; }
    }
}
