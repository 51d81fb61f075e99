/*
 * Enumerates the native toolbar platform choices: iOS, Android, or None.
 */
namespace Seldavex.Mobile.ViewModel
{
    public enum NativeToolbarPlatform
    {
        iOS,
        Android,
        None
    }
}
