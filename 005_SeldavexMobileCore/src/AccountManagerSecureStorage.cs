using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Android.Accounts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using File = System.IO.File;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Keeps one credential account plus one internet account per scheme, host and port, all under
    /// a single account type and told apart by the StorageType user data.
    /// </summary>
    public class AccountManagerSecureStorage : ICredentialStorage, IInternetAccountStorage
    {
        //Storage Type constants
        private const string StorageTypeKey = "StorageType";
        private const string CredentialStorage = "credential";
        private const string InternetStorage = "internet";

        //Credentials constants
        private const string CredentialAccountRememberMeKey = "RememberMe";
        private const string CredentialAccountUsernameKey = "Username";
        private const string CredentialAccountPasswordKey = "Password";

        //Internet Credentials Constants
        private const string InternetAccountTokensKey = "Tokens";

        /// <summary>
        /// Used as the account name and password for new accounts; the real username and password
        /// live in user data instead.
        /// </summary>
        private const string CredentialPlaceholder = "Seldavex";

        private AccountManager accountManager;

        public AccountManagerSecureStorage(AccountManager accountManager, string accountType)
        {
            if (accountManager == null)
            {
                throw new ArgumentNullException("accountManager");
            }

            AccountType = accountType;
            this.accountManager = accountManager;
        }

        private string AccountType { get; set; }

        public string Username
        {
            get {
                var credentialAccount = GetCredentialAccount();
                return accountManager.GetUserData(credentialAccount, CredentialAccountUsernameKey);
            }
        }

        public string Password
        {
            get { 
                var credentialAccount = GetCredentialAccount();
                return accountManager.GetUserData(credentialAccount, CredentialAccountPasswordKey);
            }
        }

        public bool RememberMe
        {
            get { 
                var credentialAccount = GetCredentialAccount();
                var returnValue = accountManager.GetUserData(credentialAccount, CredentialAccountRememberMeKey);

                //AccountMAnager treats all data as a string so we must convert it back
                //to a bool and handle the default case where null means true.
                return returnValue != "false";
            }
            set { 
                var credentialAccount = GetCredentialAccount();
                accountManager.SetUserData(credentialAccount, CredentialAccountRememberMeKey, value ? "true" : "false");
            }
        }

        public void SaveCredentials(string username, string password)
        {
            if (username == null)
            {
                throw new ArgumentNullException("username");
            }
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            // Creates the credential account on first save if none exists yet.
            var credentialAccount = GetCredentialAccount();
            accountManager.SetUserData(credentialAccount, CredentialAccountUsernameKey, username);
            accountManager.SetUserData(credentialAccount, CredentialAccountPasswordKey, password);
        }

        public void ClearCredentials()
        {
            var credentialAccount = GetCredentialAccount();
            // Sets the values to null rather than removing the account, so later reads return
            // null.
            accountManager.SetUserData(credentialAccount, CredentialAccountUsernameKey, null);
            accountManager.SetUserData(credentialAccount, CredentialAccountPasswordKey, null);
        }
       
        //Create a new Account for storing credentials
        //We only care about username/password Accounts so we will return a single instance,
        //if it doesn't exist it will be created.
        private Account GetCredentialAccount()
        {
            // When more than one account is marked as a credential account, only the first one
            // found is used.
            Account[] accountCandidates = accountManager.GetAccountsByType(AccountType).Where(account => IsCredentialAccount(account)).ToArray();

            if (accountCandidates.Length == 0)
            {
                //New name and password will be populated later
                return AddAccount(CredentialPlaceholder, CredentialPlaceholder, CredentialStorage);
            }
            else
            {
                return accountCandidates[0];
            }
        }

        //Add an Account of specific type
        //Will fail if a duplicate Account exists
        private Account AddAccount(string username, string password, string storageType)
        {
            var account = new Account(username, AccountType);

            // Returns false when an account with the same name and type already exists, which is
            // why callers look the account up first.
            if (!accountManager.AddAccountExplicitly(account, password, null))
            {
                throw new SecurityException(string.Format("Failed to create account {0} of type {1}", account.ToString(), storageType));
            }

            // Without this tag the account matches neither filter and would be created again on
            // the next lookup.
            accountManager.SetUserData(account, StorageTypeKey, storageType);
            
            return account;
        }

        //Convenience method for filtering
        private bool IsCredentialAccount(Account account)
        {
            return accountManager.GetUserData(account, StorageTypeKey) == CredentialStorage;
        }

        //Reading / Writing internet credentials
        public Task<string> GetValue(Uri resourceUri, CancellationToken cancellationToken)
        {
            if (resourceUri == null)
            {
                throw new ArgumentNullException("resourceUri");
            }

            cancellationToken.ThrowIfCancellationRequested();

            // Compares whole Uris, so paths or queries that differ count as separate entries on
            // the same server.
            var results = from uriValuePair in GetUriValueList(resourceUri)
                where uriValuePair.Item1 == resourceUri
                select uriValuePair.Item2;

            // Returns null when no entry matches.
            return Task.FromResult(results.FirstOrDefault());
        }

        public Task<IEnumerable<Tuple<Uri, string>>> GetValues(Uri resourceUri, CancellationToken cancellationToken)
        {
            if (resourceUri == null)
            {
                throw new ArgumentNullException("resourceUri");
            }

            cancellationToken.ThrowIfCancellationRequested();

            // Returns every entry stored for the server, not only the one for resourceUri. The
            // sequence is lazy and reads the account store each time it is enumerated.
            return Task.FromResult(GetUriValueList(resourceUri));
        }

        public Task SaveValue(Uri resourceUri, string value, CancellationToken cancellationToken)
        {
            if (resourceUri == null)
            {
                throw new ArgumentNullException("resourceUri");
            }

            cancellationToken.ThrowIfCancellationRequested();

            // Removes any old entry for this Uri before appending, so each Uri is stored at most
            // once.
            var uriValueList =
                GetUriValueList(resourceUri).Where(uriValuePair => uriValuePair.Item1 != resourceUri)
                    .Concat(new[] { Tuple.Create(resourceUri, value) });

            // Rewrites the whole JSON blob for the host, including all the other entries.
            SetUriValueList(resourceUri, uriValueList);

            return Task.FromResult(0);
        }

        public Task ClearValue(Uri resourceUri, CancellationToken cancellationToken)
        {
            if (resourceUri == null)
            {
                throw new ArgumentNullException("resourceUri");
            }

            cancellationToken.ThrowIfCancellationRequested();
       
            // If the only entry is removed, the account stays and holds an empty JSON object.
            var uriValueList = GetUriValueList(resourceUri).Where(uriValuePair => uriValuePair.Item1 != resourceUri);

            SetUriValueList(resourceUri, uriValueList);

            return Task.FromResult(0);
        }

        private void SetUriValueList(Uri resourceUri, IEnumerable<Tuple<Uri, string>> uriValueList)
        {
            //There's one-to-many mapping of internet accounts, one per host server.
            //The internet account stores a JSON string of key-value pairs
            //mapping each resource Uri to its value.
            var internetAccountUri = new UriBuilder(resourceUri.Scheme, resourceUri.Host, resourceUri.Port).Uri;

            var internetAccount = GetInternetAccount(internetAccountUri.AbsoluteUri);

            //Add a new internet account if none exists for this host yet
            if (internetAccount == null)
            {
                internetAccount = AddAccount (internetAccountUri.AbsoluteUri, CredentialPlaceholder, InternetStorage);
            }

            accountManager.SetUserData(internetAccount, InternetAccountTokensKey, SerializeValues(uriValueList));

        }

        //Filter account accordingly and return any matches
        private Account GetInternetAccount(string identifier)
        {
            return
                accountManager.GetAccountsByType(AccountType).Where(account => IsInternetAccount(account)).Where(account => account.Name == identifier).FirstOrDefault();
        }

        private bool IsInternetAccount(Account account)
        {
            return accountManager.GetUserData(account, StorageTypeKey) == InternetStorage;
        }

        //Converts key-value pairs to a JSON string
        private string SerializeValues(IEnumerable<Tuple<Uri, string>> uriValuePairs)
        {
            var internetAccountJsonObject = new JObject();

            //Map Uri (which are the keys) to the Uri value (values)
            //convert key to a string upon assignment
            foreach (var uriValuePair in uriValuePairs)
            {
                // JObject.Add throws if a key appears twice; SaveValue and ClearValue filter
                // duplicates out first.
                internetAccountJsonObject.Add(new JProperty(uriValuePair.Item1.AbsoluteUri, uriValuePair.Item2));
            }

            return internetAccountJsonObject.ToString(Formatting.None);           
        }

        //Deserializes a JSON string and returns it as an Enumerable of keyPair values
        private IEnumerable<Tuple<Uri, string>> GetUriValueList(Uri resourceUri)
        {
            //There's one-to-many mapping of internet accounts, one per host server.
            //Each account stores key-value pairs which are saved as a JSON string.
            //See SetUriValueList for a more detailed description of the stored JSON structure
            var internetAccountUri = new UriBuilder(resourceUri.Scheme, resourceUri.Host, resourceUri.Port).Uri;

            var internetAccount = GetInternetAccount(internetAccountUri.AbsoluteUri);

            if (internetAccount != null){

                var serializedAccountPairs = accountManager.GetUserData(internetAccount, InternetAccountTokensKey);

                if (!string.IsNullOrEmpty(serializedAccountPairs))
                {
                    JObject internetAccountJsonObject = new JObject();

                    try
                    {
                        // Bad JSON ends the enumeration with no entries instead of throwing.
                        internetAccountJsonObject = JObject.Parse(serializedAccountPairs);
                    }
                    catch (JsonException e)
                    {
                        //We can't just delete the Account as it needs to be pointed to an Activity
                        //We can however clear its contents.
                        accountManager.SetUserData(internetAccount, resourceUri.ToString(), null);
                        yield break;
                    }

                    foreach (var internetAccountJsonPair in internetAccountJsonObject.Properties())
                    {
                        //JProperty.Value is explicitly given a set type of a JToken
                        //and we coerce it to a string
                        var objectData = internetAccountJsonPair.Value.ToString();

                        //Ensure we don't add null values to the Enumerable
                        if (!string.IsNullOrEmpty(objectData))
                        {
                            // Property names were written as absolute Uris, so they parse back
                            // here.
                            yield return Tuple.Create(new Uri(internetAccountJsonPair.Name), objectData);
                        }
                    }
                }

            }
        }
    }
}
