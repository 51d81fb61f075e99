/*
 * Defines sign-in command messages that share a base class holding a view model store key string.
 * The three sealed subclasses each add a view transition context and differ only in type, so a
 * handler tells them apart by their class. The key is stored as given, with no check.
 */
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// This class is not sealed, which lets it serve as the common base for the three commands
    /// below.
    /// </summary>
    public class BaseSlimAuthSignInCommand
    {
        public BaseSlimAuthSignInCommand(string viewModelStoreKey)
        {
            ViewModelStoreKey = viewModelStoreKey;
        }

        public string ViewModelStoreKey { get; }
    }

    public sealed class SlimAuthLauncherCompletedCommand : BaseSlimAuthSignInCommand
    {
        /// <summary>
        /// The key goes to the base constructor, and only the context is kept on the subclass
        /// itself.
        /// </summary>
        public SlimAuthLauncherCompletedCommand(IViewTransitionContext context, string viewModelStoreKey) : base(viewModelStoreKey)
        {
            Context = context;
        }

        public IViewTransitionContext Context { get; }
    }

    public sealed class SlimAuthResetAppCommand : BaseSlimAuthSignInCommand
    {
        public SlimAuthResetAppCommand(IViewTransitionContext context, string viewModelStoreKey) : base(viewModelStoreKey)
        {
            Context = context;
        }

        public IViewTransitionContext Context { get; }
    }

    public sealed class SlimAuthSignInSelectedCommand : BaseSlimAuthSignInCommand
    {
        public SlimAuthSignInSelectedCommand(IViewTransitionContext context, string viewModelStoreKey) : base(viewModelStoreKey)
        {
            Context = context;
        }

        public IViewTransitionContext Context { get; }
    }
}
