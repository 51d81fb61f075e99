/*
 * Declares one color scheme member whose value is a fixed integer.
 */
using Android.Content.Res;
using Seldavex.Mobile.UI;

namespace Seldavex.Mobile
{
    public enum ColorScheme
    {
        Cyan = 2131296659
    }
}
