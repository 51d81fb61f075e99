/*
 * Reads the Android build model, OS release, a tablet-or-phone label and the default locale's
 * language and country into one DeviceInformation, then returns it serialized by the shared
 * JsonSerializer helper.
 */
namespace Seldavex.Mobile.Test.Shim.Android
{
    using System.Runtime.Serialization.Json;

    using global::Android.OS;
    using Java.Util;

    using Seldavex.Mobile.Core;
    using Seldavex.Mobile.Test.Shims;

    public class DeviceInfoFetcher : IDeviceInfoFetcher
    {
        /// <summary>
        /// Created once and overwritten field by field on each GetDeviceInfo call, so repeated
        /// calls reuse the same object.
        /// </summary>
        private DeviceInformation deviceInfo;

        public DeviceInfoFetcher()
        {
            this.deviceInfo = new DeviceInformation();
        }

        public string GetDeviceInfo()
        {
            this.deviceInfo.Model = Build.Model;
            this.deviceInfo.SystemVersion = Build.VERSION.Release;
            this.deviceInfo.DeviceType = this.IsTablet()? "Tablet" : "Phone";
            this.deviceInfo.Language = Locale.Default.Language;
            this.deviceInfo.Region = Locale.Default.Country;

            return Seldavex.Mobile.Test.Shims.JsonSerializer.FileSerializer<DeviceInformation>(this.deviceInfo);
        }

        private bool IsTablet()
        {
            return DeviceAttributes.IsTablet();
        }
    }
}
