/*
 * Tracks which sheet collection tab (All, Favorites or Recents) is selected and publishes each
 * choice, with its collection model, through a replay subject that holds the latest choice. Sheet
 * item collections, the search bar and the selection subject all read from that subject, so late
 * subscribers immediately see the current tab. Changing the query re-runs the current tab's Show
 * method, which asks the repository for a fresh model built from the new query. The search bar is
 * created lazily and feeds query changes back into Query, and during deep linking the real tab
 * load is deferred until ShowCollection is called.
 */
using System;
using System.Linq;
using System.Threading;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;
using Analytics = Seldavex.Mobile.Core.Analytics;

using static Seldavex.Mobile.Core.Logging.Logger;

namespace Seldavex.Mobile.ViewModel
{
    public sealed class SheetNavigatorViewModel : ISheetNavigatorViewModel, IDisposable
    {
        public SheetNavigatorViewModel(IServerMetadataRepository model, ICommandHandler<SheetItemSelectedCommand> handler, InteractiveViewCapabilities interactiveViewCapabilities)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));
            if (interactiveViewCapabilities == null)
                throw new ArgumentNullException(nameof(interactiveViewCapabilities));

            serverMetadataRepository = model;
            commandHandler = handler;
            // This collection is bound to collectionSubject, so it follows every later tab change;
            // it is the target of RequestRefresh and is disposed with this object.
            refreshCollection = CreateSheetItemCollection();
            this.interactiveViewCapabilities = interactiveViewCapabilities;
            searchBarViewModel = new Lazy<SearchBarViewModel>(CreateSearchBarViewModel);

            // While a startup link is being handled, an empty Favorites model is shown and the
            // real Favorites load waits in loadCollection for ShowCollection.
            if (LoadUriController.IsDeepLinkingInProgress)
            {
                // select empty, but load Favorites once the startup URI has been processed.
                ShowEmpty();
                loadCollection = () =>
                {
                    ShowFavorites();
                };
            }
            else
            {
                ShowFavorites();
            }
        }
        
        /// <summary>
        /// Shows the collection.
        /// </summary>
        public void ShowCollection()
        {
            loadCollection();
            // Resetting to a no-op makes the deferred load run at most once; a second
            // ShowCollection call, or any call when no deep link was pending, does nothing.
            loadCollection = () => { }; // remove reference to previous loader.
        }

        /// <summary>
        /// Gets layout attributes for the current collection.
        /// </summary>
        /// <value>The collection layout attributes.</value>
        public ILayoutAttributes CollectionLayoutAttributes
        {
            get;
            private set;
        }

        /// <summary>
        /// True only for the two gallery repository types; ShowFavorites then reports the tab as
        /// "Gallery" to analytics.
        /// </summary>
        public bool GalleryDataLoaded { get { return serverMetadataRepository is SlimGalleryServerMetadataRepository || serverMetadataRepository is GalleryServerMetadataRepository; } }

        /// <summary>
        /// An observable sequence of object type that corresponds to the selected collection.
        /// </summary>
		public IObservable<SheetItemSet> CollectionSelectedObservable
        {
            get { return collectionSubject.Select(c => c.Item1); }
        }

        /// <summary>
        /// Creates a SheetItemCollection based on the currently selected collection.
        /// </summary>
        /// <returns></returns>
        public SheetItemCollection CreateSheetItemCollection()
        {
            // Each call builds a new collection on the replayed subject, so it starts from the
            // currently selected tab's model and follows later selections.
            return new SheetItemCollection(collectionSubject.Select(c => c.Item2), serverMetadataRepository.SheetImageCacheUpdated);
        }

        /// <summary>
        /// Returns the search bar view model.
        /// </summary>
        public SearchBarViewModel GetSearchBarViewModel()
        {
            return searchBarViewModel.Value;
        }

        public void ShowRecents()
        {
            Analytics.Instance.Track(Marker.TabSelected, "Tab", "Recents");
            OnCollectionSelected(SheetItemSet.Recents, serverMetadataRepository.GetRecentSheetItems(query));
        }

        public void ShowFavorites()
        {
            var tabName = GalleryDataLoaded ? "Gallery" : "Favorites";
            Analytics.Instance.Track(Marker.TabSelected, "Tab", tabName);
            OnCollectionSelected(SheetItemSet.Favorites, serverMetadataRepository.GetFavoriteSheetItems(query));
        }

        private void ShowEmpty()
        {
            // Uses the Favorites tab type with a model whose source never produces a collection,
            // so the view shows nothing until the real load replaces it.
            OnCollectionSelected(SheetItemSet.Favorites, new SheetItemCollectionModel(Observable.Empty<IPagedCollection<ISheetItem>>()));
        }

        public void ShowAll()
        {
            Analytics.Instance.Track(Marker.TabSelected, "Tab", "All");
            OnCollectionSelected(SheetItemSet.All, serverMetadataRepository.GetSheetItems(query));
        }

        /// <summary>
        /// Requests a refresh of the collection.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        public void RequestRefresh(CancellationToken cancellationToken)
        {
            refreshCollection.RequestRefresh(cancellationToken);
        }

        public Query Query {
            get
            {
                return query;
            }
            set
            {
                if (value == null)
                    query = null;
                else
                    query = value;

                // Reapplying the current tab re-queries the repository with the new query and
                // records another tab-selected analytics event.
                switch (currentCollectionType)
                {
                    case SheetItemSet.All:
                        ShowAll();
                        break;
                    case SheetItemSet.Favorites:
                        ShowFavorites();
                        break;
                    case SheetItemSet.Recents:
                        ShowRecents();
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the function used to get the current collection type.
        /// </summary>
        public Func<SheetItemSet> GetCurrentCollectionTypeFunction
        {
            // The returned delegate reads the field when invoked, not when fetched, so each call
            // yields the tab selected at that moment.
            get => () => currentCollectionType;
        }

        /// <summary>
        /// Indicates whether the sheet items are filtered.
        /// </summary>
        public bool ItemsAreFiltered
        {
            get
            {
                var currentQuery = Query;
                return currentQuery != null && currentQuery.HasFilters;
            }
        }

        /// <summary>
        /// Sets the selected index and item.
        /// </summary>
        /// <param name="selectedIndex">The index of the selected item.</param>
        /// <param name="sheetItem">The selected item.</param>
        /// <param name="context">The context in which the view transition occurs.</param>
		public void ItemSelected(int selectedIndex, ISheetItem sheetItem, IViewTransitionContext context)
		{
            // Each selection gets its own collection bound to the selected tab, letting the
            // receiving view page through the same items.
            var cmd = new SheetItemSelectedCommand(selectedIndex, sheetItem, CreateSheetItemCollection(), context, interactiveViewCapabilities);
            commandHandler.Handle(cmd);
		}

        /// <summary>
        /// Handles a new collection being selected.
        /// </summary>
        /// <param name="collectionType">The type of the collection.</param>
        /// <param name="itemCollectionModel">The model representing the collection.</param>
        private void OnCollectionSelected(SheetItemSet collectionType, ISheetItemCollectionModel itemCollectionModel)
		{
			// Type and layout attributes are updated before the subject emits, so subscribers
			// reading CollectionLayoutAttributes or the current type during OnNext see the new
			// tab.
			currentCollectionType = collectionType;
			CollectionLayoutAttributes = itemCollectionModel.LayoutAttributes;
			collectionSubject.OnNext(Tuple.Create(collectionType, itemCollectionModel));
		}

        private SearchBarViewModel CreateSearchBarViewModel()
        {
            var searchBarViewModel = new SearchBarViewModel(
                this.collectionSubject.Select(collectionData => collectionData.Item1),
                new QueryBuilder(),
                this.serverMetadataRepository.SupportsFilters,
                this.serverMetadataRepository.SupportsUnifiedApi,
                this.CreateFilterFieldValuesViewModel);
            
            // Runs only when the lazy search bar is first created, so queryChangeSubscription
            // stays null until GetSearchBarViewModel is called; Dispose allows for that.
            this.queryChangeSubscription = new CompositeDisposable( new[] {
                searchBarViewModel.QueryChanged.Subscribe(query => this.Query = query),
                searchBarViewModel.QueryChanged
                    .Select(query => query.Search != null)
                    .DistinctUntilChanged()
                    .Where(haveSearch => haveSearch)
                    .Subscribe(_ => Analytics.Instance.Track(Marker.SearchFilterSet))
            });

            return searchBarViewModel;
        }

        private FilterFieldValuesViewModel CreateFilterFieldValuesViewModel(FieldIdentifier fieldId, Query query)
        {
            return new FilterFieldValuesViewModel(
                this.serverMetadataRepository,
                this.GetCurrentCollectionTypeFunction.Invoke(),
                fieldId,
                query,
                this.serverMetadataRepository.SupportsFilters);
        }

        public void Dispose() {
            // queryChangeSubscription is null if the search bar was never created.
            queryChangeSubscription?.Dispose();
            refreshCollection?.Dispose();
        }

        readonly IServerMetadataRepository serverMetadataRepository;
        readonly SheetItemCollection refreshCollection;
        readonly ICommandHandler<SheetItemSelectedCommand> commandHandler;
        readonly InteractiveViewCapabilities interactiveViewCapabilities;

        /// <summary>
        /// Holds only the latest tab and model, so every new subscriber receives the current
        /// selection immediately.
        /// </summary>
        readonly ISubject<Tuple<SheetItemSet, ISheetItemCollectionModel>> collectionSubject = new ReplaySubject<Tuple<SheetItemSet, ISheetItemCollectionModel>>(1);
        IDisposable queryChangeSubscription;
        Lazy<SearchBarViewModel> searchBarViewModel;
        /// <summary>
        /// Starts as a no-op; the constructor replaces it only when a deep link is in progress.
        /// </summary>
        Action loadCollection = () => { };
        /// <summary>
        /// Defaults to All until the constructor's first selection sets it to Favorites.
        /// </summary>
        SheetItemSet currentCollectionType;
        /// <summary>
        /// Null means no query; it is passed to the repository as is.
        /// </summary>
        Query query;
    }
}
