/*
 * Wraps a SiteNamesResult as a response's Result and stores the reference without checks.
 */
namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class SiteNamesResponse
    {
        readonly SiteNamesResult result;

        public SiteNamesResponse(SiteNamesResult result)
        {
            this.result = result;
        }

        public SiteNamesResult Result => result;
    }
}
