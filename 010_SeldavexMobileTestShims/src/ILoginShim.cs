/*
 * Declares a shortcut sign-in from a login data string and a matching sign-out.
 */
namespace Seldavex.Mobile.Test.Shims
{
    public interface ILoginShim
    {
        void ShortcutLogon(string loginData);

        void ShortcutLogout();
    }
}
