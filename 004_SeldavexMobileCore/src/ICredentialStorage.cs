/*
 * Holds one username and password pair, with a settable remember-me flag and a clear call.
 */
namespace Seldavex.Mobile.Core
{
    public interface ICredentialStorage
    {
        string Username { get; }

        string Password { get; }

        bool RememberMe { get; set; }

        void SaveCredentials (string username, string password);

        void ClearCredentials ();
    }
}
