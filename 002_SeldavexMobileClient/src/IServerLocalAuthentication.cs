using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// Encapsulates retrieving key/password presentation information and logging in.
	/// </summary>
	public interface IServerLocalAuthentication
	{
		/// <summary>
		/// Provides a public encryption key based on the server's public key.
		/// </summary>
		/// <param name="cancellationToken"> The token used to cancel the request.</param>
		Task<IEncryptionKey> GetPublicKey(CancellationToken cancellationToken);

		/// <summary>
		/// Logs in using the given credentials.
		/// </summary>
		/// <param name="siteIdentifier">The site to use, if not the default.</param>
		/// <param name="userName">The user name.</param>
		/// <param name="encryptedPassword">The encrypted password.</param>
		/// <param name="keyIdentifier">The key identifier used to encrypt the password.</param>
		/// <param name="cancellationToken"> The token used to cancel the request.</param>
		Task<LoginResult> Login(string siteIdentifier, string userName, byte[] encryptedPassword, string keyIdentifier, CancellationToken cancellationToken);
	}
}
