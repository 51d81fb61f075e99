/*
 * Describes the sheet navigator: a layout and a selected-collection observable, switching between
 * favorites, recents and all, and a query with a filtered flag. It also covers refresh with
 * cancellation and item selection with a transition context for navigating away.
 */
using System;
using System.Threading;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
	public interface ISheetNavigatorViewModel : IDisposable
	{
		ILayoutAttributes CollectionLayoutAttributes { get; }
        bool GalleryDataLoaded { get; }
		IObservable<SheetItemSet> CollectionSelectedObservable { get; }

        SheetItemCollection CreateSheetItemCollection();
        SearchBarViewModel GetSearchBarViewModel();

        void ShowFavorites();
		void ShowRecents();
		void ShowAll();
		void RequestRefresh(CancellationToken cancellationToken);

		Query Query { get; set; }
		Func<SheetItemSet> GetCurrentCollectionTypeFunction { get; }
		bool ItemsAreFiltered { get; }
        void ItemSelected(int selectedIndex, ISheetItem sheetItem, IViewTransitionContext context);
        void ShowCollection();
    }
}
