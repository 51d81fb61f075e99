/*
 * Adds Android view loading and bitmap access to the domain image, plus disposal.
 */
namespace Seldavex.Mobile.Core
{
    public interface IPlatformImage: Domain.IImage, System.IDisposable
    {
        void LoadIntoView(global::Android.Widget.ImageView imageView, System.Action successCallback = null, System.Action errorCallback = null);
        global::Android.Graphics.Bitmap GetBitmap();
    }
}
