/*
 * Stands in for a sheet navigator when there is nothing to browse: a shared instance that reports
 * no gallery data and no filtering, and whose show, select, refresh and dispose methods do
 * nothing. Queries read as null and assignments are ignored.
 */
namespace Seldavex.Mobile.ViewModel
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Threading;
    using Seldavex.Mobile.Domain;

    public sealed class NoOpSheetNavigatorViewModel : ISheetNavigatorViewModel, IDisposable
    {
        /// <summary>
        /// The constructor is private, so this shared instance is the only one.
        /// </summary>
        public static readonly NoOpSheetNavigatorViewModel Instance = new NoOpSheetNavigatorViewModel();

        private NoOpSheetNavigatorViewModel()
        {
        }

        public ILayoutAttributes CollectionLayoutAttributes
        {
            // Still returns the standard thumbnail layout, so views that lay out the collection
            // get a usable value.
            get { return StandardLayoutAttributes.ForThumbnailImages; }
        }

        public bool GalleryDataLoaded => false;

        /// <summary>
        /// Completes without emitting, so no collection change is ever reported.
        /// </summary>
        public IObservable<SheetItemSet> CollectionSelectedObservable { get { return Observable.Empty<SheetItemSet>(); } }

        public SheetItemCollection CreateSheetItemCollection()
        {
            // Returns a fresh collection on each call, built from sources that complete without
            // emitting, so it never receives items.
            return new SheetItemCollection(Observable.Empty<ISheetItemCollectionModel>(), Observable.Empty<string>());
        }

        public SearchBarViewModel GetSearchBarViewModel()
        {
            // Callers must handle the absence of a search bar.
            return null;
        }

        public void ShowFavorites()
        {
        }

        public void ShowRecents()
        {
        }

        public void ShowAll()
        {
        }

        public void RequestRefresh(CancellationToken cancellationToken)
        {
        }

        public Query Query
        {
            get
            {
                return null;
            }

            set
            {
            }
        }

        public Func<SheetItemSet> GetCurrentCollectionTypeFunction
        {
            get
            {
                // Always reports the All set, whatever was shown before.
                return () => SheetItemSet.All;
            }
        }

        public bool ItemsAreFiltered => false;

        public void ShowCollection()
        {
        }

        public void ItemSelected(int selectedIndex, ISheetItem sheetItem, IViewTransitionContext context)
        {
        }

        /// <summary>
        /// Holds nothing to release, so disposing the shared instance leaves it usable.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
