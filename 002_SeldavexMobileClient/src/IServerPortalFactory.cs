/*
 * Creates a server portal, optionally for a named site identifier.
 */
namespace Seldavex.Mobile.Client
{
    public interface IServerPortalFactory
    {
        IServerPortal CreateServerPortal(string siteIdentifier = null);
    }
}
