/*
 * Exposes a bound service that the system account manager finds through the authenticator intent
 * filter and metadata. The service hands out the binder of an AccountAuthenticator created in
 * OnCreate. That authenticator answers AddAccount with an empty bundle and always permits account
 * removal; each other operation throws NotImplementedException.
 */
using Android.Accounts;
using Android.App;
using Android.Content;
using Android.OS;
using System;

namespace Seldavex.Mobile.Android.SignIn
{
		[Service(Name = "com.Seldavex.SeldavexAppStore.AccountAuthenticatorService")]
		[IntentFilter(new[] { "android.accounts.AccountAuthenticator" })]
		[MetaData("android.accounts.AccountAuthenticator", Resource = "@xml/authenticator")]
		public class AccountAuthenticatorService : Service
		{
			// Created in OnCreate, which the system runs before OnBind, so OnBind can return its
			// binder directly.
			private AccountAuthenticator authenticator;
		
			public override void OnCreate()
			{
				base.OnCreate();
				authenticator = new AccountAuthenticator(this);
			}
		
			public override IBinder OnBind(Intent intent)
			{
				return authenticator.IBinder;
			}
		}

		/// <summary>
		/// Just stubs.
		/// </summary>
	public class AccountAuthenticator : AbstractAccountAuthenticator
	{
		public AccountAuthenticator(Context context) : base(context)
		{

		}

		/// <summary>
		/// Returns a new empty Bundle; no intent or account data is put into it.
		/// </summary>
		public override Bundle AddAccount(AccountAuthenticatorResponse response, string accountType, string authTokenType, string[] requiredFeatures, Bundle options)
		{
			try
			{
				var data = new Bundle();
				return data;
			}

			catch(Exception ex)
			{
				throw ex;
			}
		}

		public override Bundle ConfirmCredentials(AccountAuthenticatorResponse response, Account account, Bundle options)
		{
			throw new NotImplementedException();
		}

		public override Bundle EditProperties(AccountAuthenticatorResponse response, string accountType)
		{
			throw new NotImplementedException();
		}

		public override Bundle GetAuthToken(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options)
		{
			throw new NotImplementedException();
		}

		public override string GetAuthTokenLabel(string authTokenType)
		{
			throw new NotImplementedException();
		}

		public override Bundle HasFeatures(AccountAuthenticatorResponse response, Account account, string[] features)
		{
			throw new NotImplementedException();
		}

		public override Bundle UpdateCredentials(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// "booleanResult" is the AccountManager result key for this call; true tells the system
		/// the account may be removed.
		/// </summary>
		public override Bundle GetAccountRemovalAllowed(AccountAuthenticatorResponse response, Account account)
		{
			var result = new Bundle();
			result.PutBoolean("booleanResult", true);
			return result;
		}
	}
}
