using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// Builds the metadata repository for one server session.
	/// </summary>
	public interface IServerMetadataRepositoryFactory
	{
		/// <summary>
		/// Creates a new IServerMetadataRepository.
		/// </summary>
		/// <param name="serverPortal">The IServerPortal this repository will use.</param>
		/// <param name="httpClientSession">The high-level IHttpClientSession.</param>
		/// <param name="originalServerId">The original server id.</param>
		/// <param name="serverInfo">The ServerInfo.</param>
		/// <param name="favoriteStatusService">The FavoriteStatusService.</param>
		/// <returns> The new IServerMetadataRepository or null if unable to create due
		/// to failure to initialize server's static assets bundle </returns>
		Task<IServerMetadataRepository> Create(IServerPortal serverPortal, IHttpClientSession httpClientSession,
			string originalServerId, ServerInfo serverInfo, IFavoriteStatusService favoriteStatusService);
	}
}
