/*
 * Gives an error view the host's sheet item collection, its filter state and its set type. It also
 * lets the view ask the host to show or dismiss the error.
 */
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public interface IErrorViewFragmentContainer
    {
        SheetItemCollection GetSheetItemCollection();

        bool IsCollectionFiltered();

        SheetItemSet GetCurrentCollectionType();

        /// <summary>
        /// Display the error view.
        /// </summary>
        void ShowError();

        void DismissError();
    }
}
