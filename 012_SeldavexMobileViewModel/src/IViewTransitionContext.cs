/*
 * Declares three ways to carry out a view transition, plus a generic form that first receives data
 * of type T.
 */
namespace Seldavex.Mobile.ViewModel
{
    public interface IViewTransitionContext
    {
        void ExecuteTransition();
        void ExecuteResetTransition();
        void ExecuteReplaceTopTransition();
    }

    // IViewTransitionContext with data
    public interface IViewTransitionContext<T> : IViewTransitionContext
    {
        void SetTransitionData(T data);
    }
}
