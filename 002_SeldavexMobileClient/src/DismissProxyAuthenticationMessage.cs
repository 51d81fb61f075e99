/*
 * Stateless signal message; the private constructor leaves Singleton as the only instance to
 * publish.
 */
namespace Seldavex.Mobile.Client
{
    public sealed class DismissProxyAuthenticationMessage
    {
        public static readonly DismissProxyAuthenticationMessage Singleton = new DismissProxyAuthenticationMessage();

        private DismissProxyAuthenticationMessage() {}
    }
}
