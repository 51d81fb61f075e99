/*
 * Callbacks a sheet navigator uses: a gallery flag, the current sheet item collection, reporting a
 * selected item with its index, and a cancellable refresh request.
 */
using System.Threading;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public interface ISheetNavigatorCallbacks
    {
        bool IsGallery { get; }

        SheetItemCollection GetSheetItemCollection();

        void SheetItemSelected(int selectedIndex, ISheetItem sheetItem);

        void RequestRefresh(CancellationToken token);
    }
}
