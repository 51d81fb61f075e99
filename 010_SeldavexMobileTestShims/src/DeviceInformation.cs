/*
 * Plain data holder for a device's system version, model, type, language and region, which test
 * code encodes to and decodes from text.
 */
namespace Seldavex.Mobile.Test.Shims
{
    // This class is used for en/decoding purposes on test so keep it basic. It is a 1:1 mapping 
    // to the application level device info.
    public class DeviceInformation
    {
        public string SystemVersion { get; set; }

        public string Model { get; set; }

        public string DeviceType { get; set; }

        public string Language { get; set; }

        public string Region { get; set; }

        public DeviceInformation() { }
    }
}
