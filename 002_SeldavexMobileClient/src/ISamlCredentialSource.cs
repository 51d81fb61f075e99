using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Provide the Authentication URL for SAML authentication.
    /// </summary>
    public interface ISamlCredentialSource
    {
        /// <summary>
        /// Provide an authentication URL. With SAML, a trusted web view is displayed and the URL is determined after authentication.
        /// </summary>
        /// <returns>Task containing the URI result.</returns>
        /// <param name="cancellationToken"> The token used to cancel the request.</param>
        Task<AuthInputResult<Uri>> GetAuthenticationUrl(Uri samlPreauthenticationUrl, CancellationToken cancellationToken);

        /// <summary>
        /// Invalidates cached credentials
        /// </summary>
        /// <param name="samlUri">Saml uri for which credentials have been invalidated</param>
        Task InvalidateSamlCredentials(Uri samlUri);
    }
}
