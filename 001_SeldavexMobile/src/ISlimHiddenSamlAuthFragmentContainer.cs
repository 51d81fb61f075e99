/*
 * Lets the hidden SAML fragment fetch its view model; unlike the visible one, it has no Reset.
 */
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public interface ISlimHiddenSamlAuthFragmentContainer
    {
        SamlAuthenticationViewModel GetHiddenSamlAuthenticationViewModel();
    }
}
