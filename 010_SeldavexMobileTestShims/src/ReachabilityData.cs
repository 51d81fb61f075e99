/*
 * Holds a server name and a timeout value as settable properties.
 */
namespace Seldavex.Mobile.Test.Shims
{
    public class ReachabilityData
    {
        public string Server { get; set; }
        public int Timeout { get; set; }
    }
}
