/*
 * Lets the local sign-in fragment fetch its authentication view model from its resettable host.
 */
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile.Android.SignIn
{
    public interface ISlimLocalAuthFragmentContainer : IResettableFragmentContainer
    {
        LocalAuthenticationViewModel GetLocalAuthenticationViewModel();
    }

}
