using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;

using Android.Text.Format;

namespace Seldavex.Mobile.Test.Shims
{
    /// <summary>
    /// Has no members; it only satisfies INetworkInfoFetcher.
    /// </summary>
    public class DeviceNetworkInfoFetcher: INetworkInfoFetcher
    {
        public DeviceNetworkInfoFetcher()
        {
        }
    }
}
