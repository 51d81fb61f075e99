namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// The resolved address is returned as a string.
    /// </summary>
    public interface IDnsResolver
    {
        // Takes a host name (without the protocol) and resolves it to an IP
        // string representing the IP address
        string ResolveHost (string host);

        // Compares the two string with full host matching ignoring the protocol; the strings
        // are assumed to represent host names (not text representations of IP addresses)
        bool HostsMatch (string hostA, string hostB);
    }
}
