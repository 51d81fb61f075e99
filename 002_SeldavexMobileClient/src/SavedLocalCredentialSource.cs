/*
 * Decorates another local credential source with a remembered username and password. When
 * remember-me is on and the saved username fits the request, the stored pair is returned without
 * asking the inner source; otherwise the request falls through to it. Saving stores credentials
 * only while remember-me is on, and invalidation clears storage.
 */
namespace Seldavex.Mobile.Client
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Seldavex.Mobile.Core;

    public sealed class SavedLocalCredentialSource : ILocalCredentialSource
    {
        private readonly ICredentialStorage credentialStorage;
        private readonly ILocalCredentialSource innerLocalCredentialSource;

        public SavedLocalCredentialSource(ICredentialStorage credentialStorage, ILocalCredentialSource innerLocalCredentialSource)
        {
            if (credentialStorage == null)
            {
                throw new ArgumentNullException("credentialStorage");
            }

            if (innerLocalCredentialSource == null)
            {
                throw new ArgumentNullException("innerLocalCredentialSource");
            }

            this.credentialStorage = credentialStorage;
            this.innerLocalCredentialSource = innerLocalCredentialSource;
        }

        public async Task<AuthInputResult<LocalCredentials>> GetCredentials(CancellationToken cancellationToken, string username)
        {
            // A null username accepts whichever username is saved, while a given username must
            // equal it exactly by ordinal string comparison. A missing saved password still falls
            // through to the inner source.
            if (this.credentialStorage.RememberMe)
            {
                var savedUsername = this.credentialStorage.Username;
                if (username == null || savedUsername == username)
                {
                    var savedPassword = this.credentialStorage.Password;
                    if (savedPassword != null)
                    {
                        // Stored credentials carry no cancellation token of their own.
                        return new AuthInputResult<LocalCredentials>(
                            new LocalCredentials(savedUsername, savedPassword),
                            CancellationToken.None);
                    }
                }
            }

            return await this.innerLocalCredentialSource.GetCredentials(
                cancellationToken,
                username).
                ConfigureAwait(false);
        }

        public void InvalidateCredentials()
        {
            this.credentialStorage.ClearCredentials();
        }

        /// <summary>
        /// Null credentials, or remember-me being off, leave storage untouched.
        /// </summary>
        public void SaveCredentials(LocalCredentials credentials)
        {
            if (credentials != null &&
                this.credentialStorage.RememberMe)
            {
                this.credentialStorage.SaveCredentials(
                    credentials.Username,
                    credentials.Password);
            }
        }
    }
}
