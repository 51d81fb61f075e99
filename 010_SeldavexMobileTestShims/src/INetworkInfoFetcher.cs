/*
 * Declares one call mapping an input string to device network information.
 */
namespace Seldavex.Mobile.Test.Shims
{
    public interface INetworkInfoFetcher
    {
        string GetDeviceNetworkInfo(string data);
    }
}
