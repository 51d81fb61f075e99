/*
 * Defines five freshness levels for cached data, with NotSpecified as the zero default.
 */
namespace Seldavex.Mobile.Domain
{
    public enum CacheFreshness
    {
        NotSpecified = 0,
        Now,
        Recent,
        Expired,
        AlwaysRefresh
    }
}
