/*
 * Answers a WebView's geolocation prompts from the app's location permissions and the device's
 * location providers. The prompt's origin and callback are stored in fields so the answer can come
 * later: on Android M and above, without a grant, the client raises RequestLocationPermissions,
 * and the result passed to HandlePermissionRequestResult then invokes the stored callback.
 */
using Android.Webkit;
using Android.Content;
using Android.Locations;
using System;
using Android.Content.PM;
using Android.Support.V4.Content;
using Android.OS;

namespace Seldavex.Mobile
{
    public class PermissionEnabledWebChromeClient : WebChromeClient
    {
        Context context;
        GeolocationPermissions.ICallback callback;
        string origin;

        public PermissionEnabledWebChromeClient(Context context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            this.context = context;
        }

        public event Action RequestLocationPermissions;

        /// <summary>
        /// Either provider counts; an exception from one check, including one thrown by a missing
        /// LocationManager, leaves that flag false.
        /// </summary>
        bool IsLocationServiceEnabled()
        {
            var locationManager = context.GetSystemService(Context.LocationService) as LocationManager;
            bool gpsEnabled = false;
            bool networkEnabled = false;
            try
            {
                gpsEnabled = locationManager.IsProviderEnabled(LocationManager.GpsProvider);
            }
            catch
            {
                ;
            }
            try
            {
                networkEnabled = locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
            }
            catch
            {
                ;
            }
            return gpsEnabled | networkEnabled;
        }

        public override void OnGeolocationPermissionsShowPrompt(string origin, global::Android.Webkit.GeolocationPermissions.ICallback callback)
        {

            // Save these in case we need to ask for permissions.
            this.callback = callback;
            this.origin = origin;

            Permission coarseLocationAppPermission = ContextCompat.CheckSelfPermission(context, global::Android.Manifest.Permission.AccessCoarseLocation);
            Permission fineLocationAppPermission = ContextCompat.CheckSelfPermission(context, global::Android.Manifest.Permission.AccessFineLocation);

            // Stays false on every path, so the WebView does not remember the answer for this
            // origin.
            bool retain = false;

            // Allows at once only when a provider is on and either coarse or fine permission is
            // granted; otherwise control falls through to the version check.
            if (IsLocationServiceEnabled())
            {
                if (coarseLocationAppPermission == Permission.Granted || fineLocationAppPermission == Permission.Granted)
                {
                    InvokeGeolocationCallback(true, retain);
                    return;
                }
            }
            
            // On M and above the callback is left pending and only the event is raised, if anyone
            // subscribed; below M the request is denied immediately.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                // Need to check on Marshmallow to see if we have been granted permissions already at system level.
                if (RequestLocationPermissions != null)
                {
                    RequestLocationPermissions();
                }
            }
            // Before Marshmallow permissions were not asked to be sure to show the location dialog if we do not have permissions yet.
            else
            {
                InvokeGeolocationCallback(false, retain);
            }
        }

        /// <summary>
        /// Only the first result is checked, e.g. [Granted, Denied] allows, and an empty
        /// permissions array denies.
        /// </summary>
        public void HandlePermissionRequestResult(string[] permissions, Permission[] grantResults)
        {
            if (permissions.Length > 0 && grantResults[0] == Permission.Granted)
            {
                InvokeGeolocationCallback(true, false);
                return;
            }

            InvokeGeolocationCallback(false, false);
        }

        /// <summary>
        /// Until a prompt arrives the callback is null, so earlier results are ignored.
        /// </summary>
        void InvokeGeolocationCallback(bool allow, bool retain)
        {
            if (callback != null)
                callback.Invoke(origin, allow, retain);
        }
    }
}
