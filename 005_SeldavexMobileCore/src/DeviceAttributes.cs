/*
 * Keeps the application Context in a static field for code that has none of its own, and reports
 * whether the screen is tablet-sized. The getter throws until the setter has run once.
 */
using System;
using Android.Content;
using Android.Content.Res;

namespace Seldavex.Mobile.Core
{
    public static class DeviceAttributes
    {
        private static Context context;
   
        public static Context ApplicationContext
        {
            get {
                if (context == null)
                {
                    throw new InvalidOperationException("Context uninitialized.");
                }
                return context;
            }

            set {
                if (value == null)
                {
                    throw new ArgumentNullException("ApplicationContext");
                }

                // Storing value.ApplicationContext rather than value keeps an Activity passed in
                // from being held statically.
                context = value.ApplicationContext;
            }
        }

        public static bool IsTablet()
        {
            ScreenLayout viewType = ApplicationContext.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask;
            return viewType == ScreenLayout.SizeLarge || viewType == ScreenLayout.SizeXlarge;
        }
    }
}
