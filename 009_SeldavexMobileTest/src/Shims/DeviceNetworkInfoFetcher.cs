/*
 * Builds a JSON snapshot of the device's network state: the caller's reachability text passed
 * through unchanged, whether any network is available, and the unicast addresses of the interfaces
 * that are up.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;

using Android.Text.Format;

namespace Seldavex.Mobile.Test.Shims
{
    public class DeviceNetworkInfoFetcher: INetworkInfoFetcher
    {
        public DeviceNetworkInfoFetcher()
        {
        }

        /// <summary>
        /// JSON of the requested reachability, whether a network is available and the addresses of
        /// the interfaces that are up.
        /// </summary>
        public string GetDeviceNetworkInfo(string data)
        {
            // Interfaces not in the Up state are dropped; each remaining interface can add several
            // addresses, IPv4 and IPv6 alike, and all of them are flattened into one string array.
            var addresses = NetworkInterface.GetAllNetworkInterfaces()
                .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up)
                .SelectMany(networkInterface => networkInterface.GetIPProperties().UnicastAddresses)
                .Select(address => address.Address.ToString())
                .ToArray();

            return JsonSerializer.FileSerializer(new NetworkInformation
            {
                Reachability = data,
                NetworkAvailable = NetworkInterface.GetIsNetworkAvailable(),
                Addresses = addresses
            });
        }

        /// <summary>
        /// Data shape that the serializer turns into the returned JSON.
        /// </summary>
        public class NetworkInformation
        {
            public string Reachability { get; set; }

            public bool NetworkAvailable { get; set; }

            public string[] Addresses { get; set; }
        }
    }
}
