/*
 * Declares a single parameterless method returning a boolean, for back-key handling.
 */
namespace Seldavex.Mobile.UI.Android.Common
{
    public interface IBackKeyListener
    {
        bool OnBackPressed();
    }
}
