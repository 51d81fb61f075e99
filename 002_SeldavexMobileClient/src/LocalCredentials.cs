/*
 * Immutable username and password pair used for local login; both must be non-null, though empty
 * strings are accepted.
 */
using System;

namespace Seldavex.Mobile.Client
{
    public sealed class LocalCredentials
    {
        public string Username
        {
            get;
        }

        public string Password
        {
            get;
        }

        public LocalCredentials(string username, string password)
        {
            if (username == null)
            {
                throw new ArgumentNullException("username");
            }

            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            // Both values are stored exactly as given, without trimming or other changes.
            this.Username = username;
            this.Password = password;
        }
    }
}
