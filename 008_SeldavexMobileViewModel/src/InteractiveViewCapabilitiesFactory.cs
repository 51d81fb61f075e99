/*
 * Works out which interactive viewing features are available by combining the server's mobile API
 * version with the toolbar platform given at construction. It also attaches the signed-in user,
 * converted to a domain user. When no server version is known, version 1.0 is assumed.
 */
using System;
using System.Globalization;

using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.ViewModel
{
    public class InteractiveViewCapabilitiesFactory : IInteractiveViewCapabilitiesFactory
    {
        /// <summary>
        /// Built with no toolbar platform and no auth or user, so it reflects version 1.0 defaults,
        /// never enables the native toolbar, and has a null CurrentUser.
        /// </summary>
        public static readonly InteractiveViewCapabilities DefaultCapabilitiesInstance =
            new InteractiveViewCapabilitiesFactory(NativeToolbarPlatform.None).Create(null, null);
        
        private readonly NativeToolbarPlatform nativeToolbarPlatform;

        public InteractiveViewCapabilitiesFactory(NativeToolbarPlatform nativeToolbarPlatform)
        {
            this.nativeToolbarPlatform = nativeToolbarPlatform;
        }

        public InteractiveViewCapabilities Create(AuthInfo authInfo, AuthenticatedUser userInfo)
        {
            // A null authInfo, Version or MobileApiVersion all fall back to 1.0.
            var apiVersion = authInfo?.Version?.MobileApiVersion != null ? authInfo.Version.MobileApiVersion.Canonicalize() : new Version(1, 0).Canonicalize();

            // First, see if the server supports our "native toolbar" API
            var supportsToolbarApi = apiVersion.SupportsToolbarApi();

            //Next, see if *this* platform has what it needs to make use of the server's native toolbar support
            var supportsToolbarDialogs = false;

            // Any platform other than iOS or Android, including None, leaves
            // supportsToolbarDialogs false, so the native toolbar stays off whatever the server
            // supports.
            switch (this.nativeToolbarPlatform)
            {
                case NativeToolbarPlatform.iOS:
                    supportsToolbarDialogs = apiVersion.SupportsToolbarDialogsIos();
                    break;
                case NativeToolbarPlatform.Android:
                    supportsToolbarDialogs = apiVersion.SupportsToolbarDialogsAndroid();
                    break;
            }

            var interactiveCapabilities = 
                new InteractiveViewCapabilities
                   {
                       CanUseNativeViewingToolbar = supportsToolbarApi && supportsToolbarDialogs, 
                       HandlesZoomedReload = apiVersion.SupportsZoomReload(), 
                       CurrentUser = ConvertAuthenticatedUserToUser(userInfo)
                   };

            return interactiveCapabilities;

        }

        private static Domain.User ConvertAuthenticatedUserToUser(AuthenticatedUser userInfo)
        {
            Domain.User user = null;
            if (userInfo != null)
            {
                // An empty or null Id maps to -1; a non-numeric Id makes Int32.Parse throw a
                // FormatException out of Create.
                user = new Domain.User(
                    string.IsNullOrEmpty(userInfo.Id) ? -1 : Int32.Parse(userInfo.Id, CultureInfo.InvariantCulture),
                    userInfo?.DisplayName);
                user.UserName = userInfo.UserName;
                user.UserImageUrl = userInfo.UserImageUrl;
            }
            return user;
        }

    }
}
