/*
 * Declares one call that returns device information as a string.
 */
namespace Seldavex.Mobile.Test.Shims
{
    public interface IDeviceInfoFetcher
    {
        string GetDeviceInfo();
    }
}
