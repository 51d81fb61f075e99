/*
 * Chooses between two sheet command handler implementations based on a mobile API version held in
 * static state. Init replaces the default version 1.0, so it must run before
 * CreateSheetCommandHandler or CanUseCachedWebView for the server's version to take effect. Both
 * methods read the same stored value.
 */
using System;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// This class is a factory for creating the correct SheetCommandHandler for
    /// the version of the API being used.
    /// </summary>
    public static class SheetCommandHandlerFactory
    {
        private static Version currentMobileApiVersion = new Version(1, 0).Canonicalize();

        public static void Init(Version mobileApiVersion)
        {
            currentMobileApiVersion = mobileApiVersion.Canonicalize();
        }

        public static ISheetCommandHandler CreateSheetCommandHandler(ISheetCommandReceiver sheetCommandReceiver)
        {
            if (MobileApiVersion.SupportsUpdatedWebApi(currentMobileApiVersion))
            {
                // The receiver is assigned to whichever handler is created, so both handler types
                // get the same wiring.
                return new SheetCommandHandlerV24 { SheetCommandReceiver = sheetCommandReceiver };
            }

            return new SheetCommandHandler { SheetCommandReceiver = sheetCommandReceiver };
        }

        public static bool CanUseCachedWebView()
        {
            return MobileApiVersion.SupportsCachedWebView(currentMobileApiVersion);
        }

    }
}
