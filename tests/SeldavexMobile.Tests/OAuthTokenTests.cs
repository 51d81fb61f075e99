/*
 * Checks the OAuth token path against a running test server. A session is created directly in the
 * server's store and exchanged for a token. The helper then refreshes that token for a named site,
 * and the purger removes it. Storage keeps tokens in memory under their client identifier, so the
 * test can inspect what the helper saved and what the purger removed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using StandIn.Server;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	public class OAuthTokenTests
	{
		sealed class Storage : IOAuthTokenStorage
		{
			public readonly Dictionary<string, OAuthTokenInfo> Tokens = new Dictionary<string, OAuthTokenInfo>();
			public string DeviceIdentifer => "d1";
			public string DeviceName => "phone";
			/// <summary>
			/// An unknown client identifier gives null, which is why the first GetAccessToken call
			/// returns null.
			/// </summary>
			public Task<OAuthTokenInfo> GetToken(ServerUri serverUri, string clientIdentifier, CancellationToken cancellationToken) => Task.FromResult(Tokens.GetValueOrDefault(clientIdentifier));
			public Task<IReadOnlyList<OAuthTokenInfo>> GetTokens(ServerUri serverUri, CancellationToken cancellationToken) => Task.FromResult<IReadOnlyList<OAuthTokenInfo>>(Tokens.Values.ToList());
			public Task SaveToken(ServerUri serverUri, OAuthTokenInfo tokenInfo, CancellationToken cancellationToken) { Tokens[tokenInfo.ClientIdentifier] = tokenInfo; return Task.CompletedTask; }
			public Task ClearToken(ServerUri serverUri, string clientIdentifier, CancellationToken cancellationToken) { Tokens.Remove(clientIdentifier); return Task.CompletedTask; }
		}

		[Fact]
		public async Task StoredTokenIsRefreshedForTheSiteAskedAndRevokedOnPurge()
		{
			using var server = new StandInServer();
			server.Start();
			string sessionId;
			lock (server.Store)
				sessionId = server.Store.NewSession(server.Store.UserNamed("carol"), server.Store.SiteOf("")).Id;
			var uri = new ServerUri("127.0.0.1", false, server.Port);
			var client = new OAuthHttpClient(new HttpClientSession(new SimpleHttpMessageHandlerFactory()));
			var storage = new Storage();

			Assert.Null(await OAuthTokenHelper.GetAccessToken(client, storage, uri, "d1/primary", "sales", CancellationToken.None));
			// The session was made on the default site, and the token is exchanged from it and
			// stored under d1/primary.
			await storage.SaveToken(uri, await client.GetTokenFromSession(uri, "d1/primary", sessionId, "d1", "phone", CancellationToken.None), CancellationToken.None);
			// The refreshed token replaces the stored one under the same key. The server ties it
			// to a session on the sales site, as asked.
			var refreshed = await OAuthTokenHelper.GetAccessToken(client, storage, uri, "d1/primary", "sales", CancellationToken.None);

			Assert.Same(refreshed, storage.Tokens["d1/primary"]);
			lock (server.Store)
				Assert.Equal("sales", Assert.Single(server.Store.Tokens, t => t.Access == refreshed.AccessToken).Session.Site.UrlName);
			// Purging revokes tokens on the server as well as clearing storage, so both must end
			// up empty.
			await OAuthTokenPurger.RemoveTokens(uri, client, storage, CancellationToken.None);
			Assert.Empty(storage.Tokens);
			lock (server.Store)
				Assert.Empty(server.Store.Tokens);
		}
	}
}
