using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http.VizPortal;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// Switches sites.
	/// </summary>
	public interface IServerSiteSwitcher
	{
		/// <summary>
		/// Switches to another site.
		/// </summary>
		/// <param name="serverPortalConnectionInfo">The serrver connection info.</param>
		/// <param name="cancellationToken"> The token used to cancel the request.</param>
		/// <returns>Task containing ServerPortalConnectionInfo after swtiching</returns>
		Task<ServerPortalConnectionInfo> SwitchSite(ServerPortalConnectionInfo serverPortalConnectionInfo, CancellationToken cancellationToken);
	}
}
