using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// Provides a username for the user for initiating Site SAML.
	/// </summary>
	public interface ISiteSamlCredentialSource
	{
		/// <summary>
		/// Get the username that should be input for Site SAML authentication.
		/// </summary>
		/// <param name="serverUri">Server URI which might have a cached username</param>
		/// <param name="cancellationToken"> The token used to cancel the request.</param>
		/// <returns>Task containing the authentication input result.</returns>
		Task<AuthInputResult<string>> GetSiteSamlUsername(ServerUri serverUri, CancellationToken cancellationToken);

		/// <summary>
		/// A call to request resume of the UI thread following a SAML login. We need this
		/// for the Site SAML flow. It is possible for the source UI to have gone away
		/// if the app was sent to background while waiting to establish a session. So,
		/// subscribers have to reconstruct UI state. Then, this resumes and tells the
		/// logic handlers that they can procede knowing the UI no longer changes.
		/// </summary>
		void PublishSiteSamlCompletedMessage ();
	}
}
