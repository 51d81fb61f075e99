using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
	/// <summary>
	/// Wraps a CollectionViewModel and tracks the model behind the latest collection, so that
	/// image, refresh and recently-viewed requests go to whichever model is current.
	/// </summary>
	public sealed class SheetItemCollection : ICollectionViewModel<ISheetItem>, IDisposable
	{
		private readonly CollectionViewModel<ISheetItem> collectionViewModel;

		public IObservable<Notification<Unit>> RefreshState
		{
			get { return refreshStateSubject.AsObservable(); }
		}

		private readonly ISubject<CancellationToken> collectionChangedSubject = new ReplaySubject<CancellationToken>(1);
		private readonly ISubject<ItemImageLoadedEventArgs> itemImageLoadedSubject = new Subject<ItemImageLoadedEventArgs>();
		private readonly ISubject<ItemFavoriteStatusLoadedEventArgs> itemFavoriteStatusLoadedSubject = new Subject<ItemFavoriteStatusLoadedEventArgs>();
		private readonly ISubject<Exception> errorRaisedSubject = new Subject<Exception>();
		private readonly ISubject<ItemFavoriteStatusLoadedEventArgs> itemFavoriteStatusChangeRequestedSubject = new Subject<ItemFavoriteStatusLoadedEventArgs>();
		private ISheetItemCollectionModel itemCollectionModel =
			new SheetItemCollectionModel(
				Observable.Return(
				PagedCollection.Empty<ISheetItem>()
			));
		/// <summary>
		/// This starts as an already-cancelled token, so any operation linked to it before the
		/// first collection change is cancelled at once.
		/// </summary>
		private CancellationToken collectionCancellationToken = new CancellationToken(true);
		private IDisposable collectionChangedSubscription = Disposable.Empty;
		/// <summary>
		/// The refresh stream is piped into this subject. A Switch completing or faulting would end
		/// it, and later subscribers would then see no more refresh states.
		/// </summary>
		private ISubject<Notification<Unit>> refreshStateSubject = new Subject<Notification<Unit>>();
		private SerialDisposable refreshStateDisposable = new SerialDisposable();
		private IObservable<string> itemImageCacheUpdated = Observable.Empty<string>();

		public SheetItemCollection(
			IObservable<ISheetItemCollectionModel> itemCollectionModelObservable,
			IObservable<string> itemImageCacheUpdated = null)
		{
			if (itemCollectionModelObservable == null)
			{
				throw new ArgumentNullException("itemCollectionModelObservable");
			}
			if (itemImageCacheUpdated != null)
			{
				this.itemImageCacheUpdated = itemImageCacheUpdated;
			}

			// Switch keeps only the newest model's items. Publish lets the view model and the
			// change handler share one subscription, and it only starts when Connect is called.
			var latestCollection =
				itemCollectionModelObservable
				.Select(itemCollectionModel =>
					itemCollectionModel.Items
					.Select(pagedCollection =>
						new
						{
							ItemCollectionModel = itemCollectionModel,
							PagedCollection = pagedCollection
						}
					)
				)
				.Switch()
				.Publish();

			collectionViewModel = new CollectionViewModel<ISheetItem>(
				latestCollection.Select(pair => pair.PagedCollection));

			// latestChange is used to ensure that there is one initial notification upon collection change
			var latestChange =
				latestCollection
				.SelectMany(
				  pair => collectionViewModel.CollectionChanged.Take(1),
				  (pair, cancellationToken) => new
				{
					ItemCollectionModel = pair.ItemCollectionModel,
					CancellationToken = cancellationToken
				})
			.Subscribe(collectionChange => HandleCollectionChanged(collectionChange.ItemCollectionModel, collectionChange.CancellationToken));

			// Connect runs after both subscribers are attached, so neither one misses the first
			// collection.
			var latestCollectionSubscription = latestCollection.Connect();

			collectionChangedSubscription =
				new CompositeDisposable(
					latestChange,
					latestCollectionSubscription);
		}

		private void HandleCollectionChanged(ISheetItemCollectionModel itemCollectionModel, CancellationToken collectionCancellationToken)
		{
			// Later operations read these fields, so they always target the model and token from
			// the most recent change.
			this.itemCollectionModel = itemCollectionModel;
			this.collectionCancellationToken = collectionCancellationToken;

			// This subject informs the collection view that it should update its bindings to the view model for
			// any changed items based upon the provided cancellation token.
			collectionChangedSubject.OnNext(collectionCancellationToken);

			// Wrap the individual refresh tasks in an Observable.
			refreshStateDisposable.Disposable =
				this.itemCollectionModel.RefreshTasks
				.Select(
				  task =>
				  {
					  // If the task is yet to complete, create a notification that tells the view to show a "refreshing..."
					  // state (either a busy indicator or a pull-down progress indicator).
					  var refreshingNotification =
						  task.IsCompleted
						  ? Observable.Empty<Notification<Unit>>()
						  : Observable.Return(Notification.CreateOnNext(Unit.Default));

					  // This will notify the view to remove the refreshing/busy indicator.  The Switch operation below
					  // ensures that until the task completes, we'll always keep the refreshing visual state.
					  var refreshResultNotification =
						  task.ToObservable()
						  .Materialize()
						  .Where(n => n.Kind != NotificationKind.OnNext);

					  // Each refresh task gives either "refreshing" followed by its completion or
					  // error, or just the completion or error if it had already finished. Switch
					  // drops the outcome of a task once a newer one arrives.
					  return refreshingNotification
						  .Concat(refreshResultNotification);
				  })
				.Switch()
				.Subscribe(refreshStateSubject);
		}

		public IObservable<CancellationToken> CollectionChanged
		{
			get { return collectionChangedSubject.AsObservable(); }
		}

		public IObservable<PageAddedEventArgs> PageAdded
		{
			get { return collectionViewModel.PageAdded; }
		}

		public IObservable<Exception> PageFetchError
		{
			get { return collectionViewModel.PageFetchError; }
		}

		public IObservable<ItemSelectedEventArgs<ISheetItem>> ItemSelected
		{
			get { return collectionViewModel.ItemSelected; }
		}

		public int Count
		{
			get { return collectionViewModel.Count; }
		}

		public bool HasMorePages
		{
			get { return collectionViewModel.HasMorePages; }
		}

		public ISheetItem GetItem(int index)
		{
			return collectionViewModel.GetItem(index);
		}

		public void FetchNextPage()
		{
			collectionViewModel.FetchNextPage();
		}

		public void SelectItem(int itemIndex)
		{
			collectionViewModel.SelectItem(itemIndex);
		}

		public void Dispose()
		{
			collectionChangedSubscription.Dispose();
			collectionViewModel.Dispose();
		}

		public ILayoutAttributes LayoutAttributes
		{
			get { return itemCollectionModel.LayoutAttributes; }
		}

		public IObservable<ItemImageLoadedEventArgs> ItemImageLoaded
		{
			get { return itemImageLoadedSubject.AsObservable(); }
		}

		public IObservable<ItemFavoriteStatusLoadedEventArgs> ItemFavoriteStatusLoaded
		{
			get { return itemFavoriteStatusLoadedSubject.AsObservable(); }
		}

		public IObservable<ItemFavoriteStatusLoadedEventArgs> ItemFavoriteStatusChangeRequested
		{
			get { return itemFavoriteStatusChangeRequestedSubject.AsObservable(); }
		}

		public IObservable<Exception> ErrorRaised
		{
			get { return errorRaisedSubject.AsObservable(); }
		}

		/// <summary>
		/// Reports the failure on ErrorRaised and produces a null image, so the image stream keeps
		/// going.
		/// </summary>
		private IObservable<IImage> CatchExceptionAndReturnNullImage<TException>(TException exception)
			where TException : Exception
		{
			errorRaisedSubject.OnNext(exception);
			return Observable.Return<IImage>(null);
		}

		/// <summary>
		/// An ImageFetchException from the cache counts as a cache miss and returns null. Other
		/// exceptions still propagate.
		/// </summary>
		private static IImage TryGetCachedImage(
			ISheetItemCollectionModel itemCollectionModel,
			ISheetItem item,
			bool getThumbnail)
		{
			try
			{
				return getThumbnail
					? itemCollectionModel.GetCachedThumbnailImage(item)
					: itemCollectionModel.GetCachedImage(item);
			}
			catch (ImageFetchException)
			{
				return null;
			}
		}

		/// <summary>
		/// Fetches pages until the index is loaded, no pages remain, or a fetched page starts at or
		/// past the index. The result is null if the item is still not loaded.
		/// </summary>
		public async Task<ISheetItem> LoadItem(int index, CancellationToken cancellationToken)
		{
			Func<ISheetItem> getLoadedItem = () =>
			{
				return (index < Count) ? GetItem(index) : null;
			};

			ISheetItem item = getLoadedItem();

			// If a PageFetchError occurs while waiting on the more items to arrive then propagate the error to the
			// caller
			var pageFetch =
				this
				.PageAdded
				.Amb(this.PageFetchError.SelectMany(exception => Observable.Throw<PageAddedEventArgs>(exception)))
				.Take(1);

			while ((item == null) && this.HasMorePages)
			{
				cancellationToken.ThrowIfCancellationRequested();

				// Race PageAdded and PageFetchError events against each loop iteration.
				var pageFetchNext = pageFetch.ToTask();
				FetchNextPage();

				var pageFetchResult = await pageFetchNext;

				// Since pages are uniform in size every index should appear on page
				// that covers that range of indices
				item = getLoadedItem();

				// Exit early if the page fetch start index is higher than the index we are looking for
				if (pageFetchResult.StartIndex >= index)
				{
					// Item has not been loaded and there are no more pages containing the index
					break;
				}
			}

			return item;
		}

		private IImage RequestItemImage(int index,
			CancellationToken cancellationToken,
			CacheFreshness cacheFreshness,
			bool getThumbnail,
			bool publishCachedImage = false)
		{
			// Linking to the collection token cancels the operation when the collection changes.
			var operationCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(
				cancellationToken,
				collectionCancellationToken
				).Token;
			var item = GetItem(index);
			if (item == null)
			{
				// A missing item still gets published with a null image, so listeners can clear
				// that slot.
				itemImageLoadedSubject.OnNext(new ItemImageLoadedEventArgs(index, null));
				return null;
			}

			IImage cachedImage = null;
			{
				Action<IImage> publishImageAction = image =>
				{
					var args = new ItemImageLoadedEventArgs(index, image);
					itemImageLoadedSubject.OnNext(args);
				};

				Func<ISheetItem, CancellationToken, CacheFreshness, Task<IImage>> getImageFunction =
					getThumbnail
					? (Func<ISheetItem, CancellationToken, CacheFreshness, Task<IImage>>)itemCollectionModel.GetThumbnailImage
					: itemCollectionModel.GetImage;

				cachedImage = TryGetCachedImage(itemCollectionModel, item, getThumbnail);
				if (publishCachedImage && cachedImage != null)
				{
					publishImageAction(cachedImage);
				}

				getImageFunction(item, operationCancellationToken, cacheFreshness).ToObservable()
					.Catch<IImage, Exception>(CatchExceptionAndReturnNullImage)
					.Subscribe(publishImageAction);
			}

			return cachedImage;
		}

		public IImage RequestItemImage(int index,
			CancellationToken cancellationToken,
			CacheFreshness cacheFreshness = CacheFreshness.Recent,
			bool publishCachedImage = false)
		{
			return RequestItemImage(index, cancellationToken, cacheFreshness, false, publishCachedImage);
		}

		public IImage RequestItemThumbnailImage(int index,
			CancellationToken cancellationToken,
			CacheFreshness cacheFreshness = CacheFreshness.Recent,
			bool publishCachedImage = false)
		{
			return RequestItemImage(index, cancellationToken, cacheFreshness, true, publishCachedImage);
		}


		public Task MarkAsRecentlyViewed(ISheetItem item, CancellationToken cancellationToken)
		{
			// The model and token are captured now, so a collection change during the task does
			// not redirect it to a different model.
			var itemCollectionModel = this.itemCollectionModel;
			var operationCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, collectionCancellationToken).Token;
			// Passing the token to Task.Run means the work never starts if the token is already
			// cancelled.
			var task = Task.Run(async () =>
			{
				await itemCollectionModel.MarkAsRecentlyViewed(item, operationCancellationToken);
			},
			operationCancellationToken);

			return task;
		}


		public void RequestRefresh(CancellationToken cancellationToken)
		{
			var itemCollectionModel = this.itemCollectionModel;
			var operationCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, collectionCancellationToken).Token;
			// A user refresh always bypasses the cache.
			itemCollectionModel.RequestRefresh(operationCancellationToken, CacheFreshness.AlwaysRefresh);
		}

		public SheetItemCollection GetChildSheets(ISheetItem sheetItem)
		{
			if (sheetItem == null)
			{
				throw new ArgumentNullException("sheetItem");
			}

			// The child collection shares the image-cache notifications. It is a separate
			// disposable that the caller owns.
			return new SheetItemCollection(
					Observable.Return(itemCollectionModel.GetChildSheets(sheetItem)),
					itemImageCacheUpdated);
		}

		/// <summary>
		/// Publishes the item's favorite status on ItemFavoriteStatusLoaded; a failure goes to
		/// ErrorRaised.
		/// </summary>
		public async Task RequestItemFavoriteStatus(int index, CancellationToken cancellationToken)
		{
			var itemCollectionModel = this.itemCollectionModel;
			var operationCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, collectionCancellationToken).Token;
			var item = GetItem(index);
			if (item == null)
			{
				return;
			}

			try
			{
				var isFavorite = await itemCollectionModel.GetFavoriteStatus(item, operationCancellationToken).ConfigureAwait(false);
				itemFavoriteStatusLoadedSubject.OnNext(new ItemFavoriteStatusLoadedEventArgs(index, isFavorite));
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception exception)
			{
				OnErrorRaised(exception);
			}
		}

		/// <summary>
		/// Announces the change on ItemFavoriteStatusChangeRequested, then publishes on
		/// ItemFavoriteStatusLoaded the new status, or the old one with the exception if the change
		/// failed.
		/// </summary>
		public async Task SetItemFavoriteStatus(int index, bool isFavorite, CancellationToken cancellationToken)
		{
			var itemCollectionModel = this.itemCollectionModel;
			var operationCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, collectionCancellationToken).Token;
			var item = GetItem(index);
			if (item == null)
			{
				return;
			}

			itemFavoriteStatusChangeRequestedSubject.OnNext(new ItemFavoriteStatusLoadedEventArgs(index, isFavorite));
			try
			{
				await itemCollectionModel.SetFavoriteStatus(item, isFavorite, operationCancellationToken).ConfigureAwait(false);
				itemFavoriteStatusLoadedSubject.OnNext(new ItemFavoriteStatusLoadedEventArgs(index, isFavorite));
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception exception)
			{
				itemFavoriteStatusLoadedSubject.OnNext(new ItemFavoriteStatusLoadedEventArgs(index, !isFavorite, exception));
			}
		}

		/// <summary>
		/// Publishes the item's cached thumbnail each time the image cache reports the item updated,
		/// and at once unless ignoreCurrentCacheData is set. Nothing is fetched: the cache already
		/// holds the new image, and a fetch would itself report an update.
		/// </summary>
		public IDisposable SubscribeToItemImageCacheUpdates(ISheetItem item, int index, bool ignoreCurrentCacheData = false)
		{
			var updates = itemImageCacheUpdated.Where(sheetId => sheetId == item.Id);
			if (!ignoreCurrentCacheData)
			{
				updates = updates.StartWith(item.Id);
			}

			var itemCollectionModel = this.itemCollectionModel;
			return updates
				.Select(_ => TryGetCachedImage(itemCollectionModel, item, true))
				.Where(image => image != null)
				.Subscribe(image => itemImageLoadedSubject.OnNext(new ItemImageLoadedEventArgs(index, image)));
		}

		private void OnErrorRaised(Exception error)
		{
			errorRaisedSubject.OnNext(error);
		}
	}
}
