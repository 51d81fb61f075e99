/*
 * Turns a server's mobile API version into feature checks. Each method returns true when the given
 * version is at or above one fixed threshold. Some checks are extension methods and some
 * thresholds are public, so callers can use either form. Versions compare part by part as
 * integers, not as decimal fractions.
 */
using System;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    public static class MobileApiVersion
    {
        /// <summary>
        /// VizPortal and filter support share 1.0, so any server at 1.0 or later passes both
        /// checks.
        /// </summary>
        private static readonly Version VizPortalVersion = new Version(1, 0).Canonicalize();
        private static readonly Version FilterVersion = new Version(1, 0).Canonicalize();
        private static readonly Version SheetImageVersion = new Version(1, 2).Canonicalize();

        private static readonly Version OAuthVersion = new Version(2, 0).Canonicalize();
        public static readonly Version ZoomReloadVersion = new Version(2,2).Canonicalize();

        private static readonly Version UnifiedApiVersion = new Version(2, 3).Canonicalize();

        /// <summary>
        /// Offline viz and the updated web API share 2.4, so one check passes exactly when the
        /// other does.
        /// </summary>
        private static readonly Version OfflineVizVersion = new Version(2, 4).Canonicalize();
        private static readonly Version UpdatedWebApiVersion = new Version(2, 4).Canonicalize();

        private static readonly Version OfflineWithoutOverlayVersion = new Version(2, 6).Canonicalize();

        /// <summary>
        /// Minor parts compare as integers, so 2.10 is above 2.6 and 2.4. A server at 2.10 gets the
        /// toolbar API and iOS dialogs, but not Android dialogs, which need 2.20.
        /// </summary>
        public static readonly Version ToolbarApiVersion = new Version(2, 10).Canonicalize();
        public static readonly Version ToolbarDialogsIosVersion = new Version(2, 10).Canonicalize();
        public static readonly Version ToolbarDialogsAndroidVersion = new Version(2, 20).Canonicalize();

        /// <summary>
        /// Cached web view and nested projects both need 2.40, above every other threshold here,
        /// e.g. a 2.20 server fails both.
        /// </summary>
        private static readonly Version CachedWebViewVersion = new Version(2, 40).Canonicalize();

        private static readonly Version NestedProjectsVersion = new Version(2, 40).Canonicalize();

        /// <summary>
        /// A null version compares below any threshold under Version's operators, so this and every
        /// other check return false for null.
        /// </summary>
        public static bool IsVizPortalServer(Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.VizPortalVersion;
        }

        public static bool SupportsFilters(Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.FilterVersion;
        }

        public static bool SupportsSheetImages(Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.SheetImageVersion;
        }

        public static bool SupportsOAuth(Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.OAuthVersion;
        }

        /// <summary>
        /// Declared as an extension, so callers can also write version.SupportsZoomReload().
        /// </summary>
        public static bool SupportsZoomReload(this Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.ZoomReloadVersion;
        }

        public static bool SupportsUnifiedApi(Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.UnifiedApiVersion;
        }

        public static bool SupportsUpdatedWebApi(Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.UpdatedWebApiVersion;
        }

        public static bool SupportsOfflineViz(Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.OfflineVizVersion;
        }

        public static bool SupportsOfflineWithoutOverlay(Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.OfflineWithoutOverlayVersion;
        }

        /// <summary>
        /// The toolbar checks are extensions as well; the iOS dialog check passes exactly when this
        /// one does, since both thresholds are 2.10.
        /// </summary>
        public static bool SupportsToolbarApi(this Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.ToolbarApiVersion;
        }

        public static bool SupportsToolbarDialogsIos(this Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.ToolbarDialogsIosVersion;
        }

        public static bool SupportsToolbarDialogsAndroid(this Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.ToolbarDialogsAndroidVersion;
        }

        public static bool SupportsNestedProjects(Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.NestedProjectsVersion;
        }

        public static bool SupportsCachedWebView(Version mobileApiVersion)
        {
            return mobileApiVersion >= MobileApiVersion.CachedWebViewVersion;
        }
    }
}
