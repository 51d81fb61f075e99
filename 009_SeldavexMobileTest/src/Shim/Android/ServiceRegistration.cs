using System;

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
            /// Returns { current, available, highest } in bytes from the Java runtime heap; the
            /// available slot is always 0.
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
        /// <summary>
        /// Held weakly so this object does not keep the Android context alive.
        /// </summary>
        WeakReference applicationContext;

        public TokenKeychainStorage(WeakReference context)
        {
            applicationContext = context;
        }

        public IOAuthTokenStorage CreateTokenStorage()
        {
            // Returns null once the context has been collected; callers must handle that.
            if(applicationContext.IsAlive)
            {
                Context context = (Context) applicationContext.Target;
                // Tokens go to AccountManager under this fixed account type, so every caller
                // shares one store.
                return OAuthTokenStorageFactory.CreateTokenStorage(new AccountManagerSecureStorage(AccountManager.Get(context), "com.Seldavex.SeldavexApp.Next"), context);
            }
            
            return null;
        }

        public HttpMessageHandlerFactory CreatePlatformHttpMessageHandlerFactory() 
        {
            return new NativePlatformHttpMessageHandlerFactory();
        }
    }
}
