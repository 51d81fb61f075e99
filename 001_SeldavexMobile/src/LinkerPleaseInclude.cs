using Android.Text;
using Android.Widget;

namespace Seldavex.Mobile
{
    //
    // This class contains methods that are necessary to prevent the Xamarin Linker from clobbering required Java Interop code
    //
    public class LinkerPleaseInclude
    {
        /// <summary>
        /// The lambda body stays empty; subscribing to TextChanged is enough to keep the event
        /// wiring referenced so the linker keeps it.
        /// </summary>
        public void Include(TextView text)
        {
            text.TextChanged += (s, e) => 
            {
                // Not needed at runtime, but shouldn't be deleted either
            };
        }
    }
}
