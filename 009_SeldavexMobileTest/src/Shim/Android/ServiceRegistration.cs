/*
 * Provides Android versions of two test shims: Memory reports Java heap figures, and
 * TokenKeychainStorage reaches the app's OAuth tokens through the Android AccountManager under the
 * app's account type. Both the token storage and the server list come from a weakly held context;
 * once that context has been collected, the storage is null and the server list is empty. Token
 * reads and clears block on their tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Accounts;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Java.Lang;

using Seldavex.Mobile.Core;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Test.Shims;

namespace Seldavex.Mobile.Test.Shim.Android
{
    public class Memory : IMemory
    {
            public Memory()
            {
            }

            /// <summary>
            /// Returns three values in the order current, available, highest; current is the Java
            /// runtime's total heap and highest its maximum heap, both in bytes.
            /// </summary>
            public ulong[] GetNativeMemorySize()
            {
				ulong systemCurrentMemory = 0;
				ulong systemAvailalMemory = 0;
				ulong systemHighestMemory = 0;

                Runtime runtime = Runtime.GetRuntime();
                systemCurrentMemory = (ulong)runtime.TotalMemory();
                systemHighestMemory = (ulong) runtime.MaxMemory();

				return new ulong[] { systemCurrentMemory, systemAvailalMemory, systemHighestMemory };
            }
        }

    public class TokenKeychainStorage : ITokenStorage
    {
        WeakReference applicationContext;

        /// <summary>
        /// The app's account type (Constants.AccountType), so the shims see the tokens the app keeps.
        /// </summary>
        const string AccountType = "com.Seldavex.SeldavexAppStore";

        public TokenKeychainStorage(WeakReference context)
        {
            applicationContext = context;
        }

        /// <summary>
        /// Wraps the account manager store for AccountType in the core token storage, and returns
        /// null once the context is gone.
        /// </summary>
        public IOAuthTokenStorage CreateTokenStorage()
        {
            if(applicationContext.IsAlive)
            {
                Context context = (Context) applicationContext.Target;
                return OAuthTokenStorageFactory.CreateTokenStorage(new AccountManagerSecureStorage(AccountManager.Get(context), AccountType), context);
            }
            
            return null;
        }

        public IHttpMessageHandlerFactory CreatePlatformHttpMessageHandlerFactory() 
        {
            return new SimpleHttpMessageHandlerFactory();
        }

        public void ClearClientTokens(string clientIdentifier)
        {
            var tokenStorage = CreateTokenStorage();
            foreach (var serverUri in GetTokenServers())
            {
                // Blocks on each clear in turn, so every listed server is cleared before the
                // method returns.
                tokenStorage.ClearToken(serverUri, clientIdentifier, CancellationToken.None).Wait();
            }
        }

        /// <summary>
        /// The server address under which the client has a token on this host, or "None".
        /// </summary>
        public string GetServerInfo(string server, string clientIdentifier)
        {
            var tokenStorage = CreateTokenStorage();
            // Takes the first listed server whose host matches and which holds a non-null token
            // for the client; if two accounts share the host, the earlier one wins.
            var serverUri = GetTokenServers().FirstOrDefault(uri => uri.Host == server
                && tokenStorage.GetToken(uri, clientIdentifier, CancellationToken.None).Result != null);
            return serverUri?.ToString() ?? "None";
        }

        /// <summary>
        /// The servers that have an account in the store: those accounts are named by server address.
        /// </summary>
        private IEnumerable<ServerUri> GetTokenServers()
        {
            if (!applicationContext.IsAlive)
            {
                return Enumerable.Empty<ServerUri>();
            }

            // Accounts whose names are not absolute URIs are skipped; ToList fixes the result so
            // the account query runs only once.
            return AccountManager.Get((Context)applicationContext.Target).GetAccountsByType(AccountType)
                .Where(account => Uri.IsWellFormedUriString(account.Name, UriKind.Absolute))
                .Select(account => (ServerUri)new Uri(account.Name))
                .ToList();
        }
    }
}
