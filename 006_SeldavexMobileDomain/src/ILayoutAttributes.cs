/*
 * Two flags that say whether a layout shows sheet images and a gallery.
 */
namespace Seldavex.Mobile.Domain
{
    public interface ILayoutAttributes
    {
        bool SupportsSheetImages { get; }
        bool DisplaysGallery { get; }
    }
}
