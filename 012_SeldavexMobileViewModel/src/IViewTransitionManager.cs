/*
 * Declares transitions to each screen, each keyed by a view model store key and run through a
 * transition context. The sheet navigator transition also takes a session view model store key.
 */
namespace Seldavex.Mobile.ViewModel
{
    public interface IViewTransitionManager
    {
        void TransitionToInteractive(string viewModelStoreKey, IViewTransitionContext context);
        void TransitionToPreview(string viewModelStoreKey, IViewTransitionContext context);
        void TransitionToOffline(string viewModelStoreKey, IViewTransitionContext context);
        void TransitionToSheetNavigator(string viewModelStoreKey, string sessionViewModelStoreKey, IViewTransitionContext context);
        void TransitionToSignInSlimAuth(string viewModelStoreKey, IViewTransitionContext context);
    }
}
