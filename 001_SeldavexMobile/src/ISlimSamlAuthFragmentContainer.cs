/*
 * Lets the SAML sign-in fragment fetch its authentication view model from a resettable host.
 */
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public interface ISlimSamlAuthFragmentContainer : IResettableFragmentContainer
    {
        SamlAuthenticationViewModel GetSamlAuthenticationViewModel();
    }
}
