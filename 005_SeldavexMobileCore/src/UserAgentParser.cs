using Android.Content;
using Android.Content.PM;
using Android.Webkit;
using Java.Lang;

namespace Seldavex.Mobile.Core
{
    public class UserAgentParser : Java.Lang.Object, IValueCallback
    {
        private const string AppAgentPrefix = "SeldavexMobile";

        /// <summary>
        /// The value arrives as JavaScript evaluation output, so it may still be a JSON-quoted
        /// string.
        /// </summary>
        public void OnReceiveValue(Java.Lang.Object value)
        {
            var userAgent = ((string)value).Trim('"');
            ResolveUserAgentString(userAgent);
        }

        private string ResolveUserAgentString(string currentUserAgent)
        {
            // We've already resolved, the user agent is formatted correctly
            if (currentUserAgent.Contains(AppAgentPrefix))
            {
                return currentUserAgent;
            }

            var context = DeviceAttributes.ApplicationContext;
            var applicationVersion = context.PackageManager.GetPackageInfo(context.PackageName, default(PackageInfoFlags)).VersionName;

            var stringBuilder = new StringBuilder();
            // Produces "<current agent> SeldavexMobile/<versionName>".
            stringBuilder.Append(currentUserAgent).Append(" ").Append(AppAgentPrefix).Append("/").Append(applicationVersion);

            // Sample user agent: Mozilla/5.0 (Linux; U; Android 4.4.1; en-us; Nexus 7 Build/OPR1) AppleWebKit/534.30 (KHTML, like Gecko) Version/4.0 Safari/534.30 SeldavexMobile/7.1.0
            // See:
            // http://developer.android.com/reference/android/webkit/WebSettings.html#setUserAgentString(java.lang.String)
            // https://developer.chrome.com/multidevice/user-agent
            return stringBuilder.ToString();
        }
    }
}
