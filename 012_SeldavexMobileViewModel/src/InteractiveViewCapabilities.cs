/*
 * Plain settings holder for view models: two feature flags for viewing plus the signed-in user.
 */
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
    public class InteractiveViewCapabilities
    {
        public bool CanUseNativeViewingToolbar { get; set; }
        public bool HandlesZoomedReload { get; set; }
        public User CurrentUser { get; set; }
    }
}
