/*
 * Declares how interactive view capabilities are created from server authentication details and
 * the signed-in user.
 */
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.ViewModel
{
    public interface IInteractiveViewCapabilitiesFactory
    {
        InteractiveViewCapabilities Create(AuthInfo authInfo, AuthenticatedUser userInfo);
    }
}
