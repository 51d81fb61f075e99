/*
 * Lets a search overlay ask its host to dismiss it.
 */
namespace Seldavex.Mobile
{
    public interface ISearchOverlayContainer
    {
        void DismissSearch();
    }
}
