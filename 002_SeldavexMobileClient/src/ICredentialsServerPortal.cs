using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http.VizPortal;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    public interface ICredentialsServerPortal
    {
        /// <summary>
        /// Provides a public encryption key based on the portal's public key.
        /// </summary>
        /// <param name="cancellationToken"> The token used to cancel the request.</param>
        /// <returns>Task returning the requested key.</returns>
        Task<IEncryptionKey> GetPublicKey(CancellationToken cancellationToken);
        /// <summary>
        /// The password must be encrypted with the key from GetPublicKey, and keyIdentifier names
        /// that key so the server can decrypt it.
        /// </summary>
        Task<LoginResult> Login(string userName, byte[] encryptedPassword, string keyIdentifier, CancellationToken cancellationToken);
        /// <summary>
        /// The flag tells the login whether the authentication URL host differs from the original
        /// server host.
        /// </summary>
        Task<LoginResult> SamlLogin(Uri authenticationUrl, bool urlDiffersFromOriginalHost, CancellationToken cancellationToken);
        
        /// <summary>
        /// Determines if a particular URL is the SAML pre-authenticatino URL
        /// Used by trusted browsers to detect the URL from a redirect to trigger continuation or cancellation, as appropriate
        /// </summary>
        /// <param name="requestUri">The Uri being requested</param>
        /// <returns>Status of Saml authentication</returns>
        SamlUrlStatus SamlStatusForUrl(Uri requestUri);

        /// <summary>
        /// As of 9.1, the pre-authentication URL is the same for both sites and server but unlike for websites, there
        /// is no clear indication on the server of whether a given URI is the pre-authentication URL since the app
        /// cannot access the URI of the webpage. This property allows the app to store off that URI to know when
        /// it has been reached.
        /// </summary>
        Uri SamlPreAuthenticationUrl { get; }

        /// <summary>
        /// Presents an Alert describing the Log In URL and allowing the user to input a custom one if needed.
        /// Used for kerberos authentication
        /// </summary>
        /// <param name="authenticationUrl"> The authentication URL </param>
        /// <param name="cancellationToken"> The token used to cancel the request.</param>
        Task<LoginResult> WindowsIntegratedLogin(Uri authenticationUrl, CancellationToken cancellationToken);

        /// <summary>
        /// Returns the requested Kerberos login URI
        /// </summary>
        Uri KerberosLoginUri { get; }

        /// <summary>
        /// Switches to another site
        /// </summary>
        /// <param name="cancellationToken"> The token used to cancel the request.</param>
        Task<object> SwitchSite(CancellationToken cancellationToken);

        /// <summary>
        /// Enrolls a new device with the given device size or returns the existing enrolled device.
        /// </summary>
        /// <param name="width"> The specified width.</param>
        /// <param name="height"> The specified height.</param>
        /// <param name="cancellationToken"> The token used to cancel the request.</param>
        Task<EnrollDeviceInfo> EnrollDevice(int width, int height, int pixelRation, CancellationToken cancellationToken);

        /// <summary>
        /// Terminates this session on the server.
        /// </summary>
        /// <param name="cancellationToken"> The token used to cancel the request.</param>
        Task Logout(CancellationToken cancellationToken);

        /// <summary>
        /// Gets info about the current session.
        /// </summary>
        /// <param name="cancellationToken">The 'cancellation token' to use to cancel this request if needed.</param>
        /// <returns>Task containing the requested information.</returns>
        Task<SessionInfoResult> GetSessionInfo(CancellationToken cancellationToken);

        /// <summary>
        /// The capabilities of this server portal.
        /// </summary>
        IServerPortalCapabilities Supports { get; }
    }
}
