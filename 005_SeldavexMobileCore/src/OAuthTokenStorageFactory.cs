/*
 * Creates an OAuth token store on top of the account secure storage, tagged with this device's
 * Android id and model. Each token is saved as JSON under a uri built from the server uri and the
 * escaped client identifier. One server can therefore hold tokens for several clients, and all of
 * them can be found again by uri prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Provider;
using Newtonsoft.Json;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
	public static class OAuthTokenStorageFactory
	{
		/// <summary>
		/// Tokens are kept as JSON values of the secure storage, one per server and client
		/// identifier; the device is identified by its Android id and model.
		/// </summary>
		public static IOAuthTokenStorage CreateTokenStorage(AccountManagerSecureStorage secureStorage, Context context)
		{
			var deviceIdentifier = Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);
			return new InternetAccountOAuthTokenStorage(secureStorage, deviceIdentifier, Build.Model);
		}

		private sealed class InternetAccountOAuthTokenStorage : IOAuthTokenStorage
		{
			private const string TokenPath = "/oauth-token/";

			private readonly IInternetAccountStorage storage;

			public InternetAccountOAuthTokenStorage(IInternetAccountStorage storage, string deviceIdentifier, string deviceName)
			{
				this.storage = storage;
				DeviceIdentifer = deviceIdentifier;
				DeviceName = deviceName;
			}

			public string DeviceIdentifer { get; }

			public string DeviceName { get; }

			public async Task<OAuthTokenInfo> GetToken(ServerUri serverUri, string clientIdentifier, CancellationToken cancellationToken)
			{
				var value = await this.storage.GetValue(TokenUri(serverUri, clientIdentifier), cancellationToken).ConfigureAwait(false);
				// A missing entry gives null rather than an error.
				return value == null ? null : JsonConvert.DeserializeObject<OAuthTokenInfo>(value);
			}

			public async Task<IReadOnlyList<OAuthTokenInfo>> GetTokens(ServerUri serverUri, CancellationToken cancellationToken)
			{
				var prefix = TokenUri(serverUri, string.Empty).AbsoluteUri;
				var values = await this.storage.GetValues(serverUri, cancellationToken).ConfigureAwait(false);
				return values.Where(value => value.Item1.AbsoluteUri.StartsWith(prefix, StringComparison.Ordinal))
					.Select(value => JsonConvert.DeserializeObject<OAuthTokenInfo>(value.Item2))
					.ToList();
			}

			public Task SaveToken(ServerUri serverUri, OAuthTokenInfo tokenInfo, CancellationToken cancellationToken)
			{
				// Keyed by the token's own client identifier, so saving again for the same client
				// replaces the earlier token.
				return this.storage.SaveValue(TokenUri(serverUri, tokenInfo.ClientIdentifier), JsonConvert.SerializeObject(tokenInfo), cancellationToken);
			}

			public Task ClearToken(ServerUri serverUri, string clientIdentifier, CancellationToken cancellationToken)
			{
				return this.storage.ClearValue(TokenUri(serverUri, clientIdentifier), cancellationToken);
			}

			private static Uri TokenUri(ServerUri serverUri, string clientIdentifier)
			{
				return new Uri(serverUri, TokenPath + Uri.EscapeDataString(clientIdentifier));
			}
		}
	}
}
