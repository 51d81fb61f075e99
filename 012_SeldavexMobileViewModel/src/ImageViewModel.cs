using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// ViewModel that manages displaying an image and its associated information.
    /// Each event in this ViewModel that has a top-level listener is handled within this ViewModel 
    /// and does not require a corresponding command. Events that do not have a top-level listener 
    /// are handled by the parent of this ViewModel and require a corresponding command.
    /// </summary>
    public sealed class ImageViewModel : IImageViewModel, IDisposable
    {
        /// <summary>
        /// Gets the index of the page that this ImageViewModel's image is currently on within its containing collection.
        /// </summary>
        public int PageIndex { get; private set; }

        /// <summary>
        /// Gets the index of the item that this ImageViewModel's image refers to within this ImageViewModel's associated SheetItemCollection.
        /// </summary>
        public int ItemIndex { get; private set; }

        /// <summary>
        /// Gets the SheetItemCollection that this ImageViewModel is associated with. 
        /// The image displayed by this ViewModel refers to the item at ItemIndex within this collection.
        /// </summary>
        public SheetItemCollection SheetItemCollection { get; private set; }

        InteractiveViewCapabilities interactiveViewCapabilities;
        ICommandHandler<InteractCommand> interactCommandHandler;
        ICommandHandler<LoadOfflineCommand> offlineCommandHandler;

        /// <summary>
        /// Gets the result of fetching the image, or an error message if there was an exception.
        /// </summary>
        public event Action<int, IImage, int, IImage> ImageLoaded;

        /// <summary>
        /// Gets the workbook containing the sheet that this ViewModel contains.
        /// </summary>
        readonly Workbook workbook;

        /// <summary>
        /// Gets the sheet that this ViewModel contains.
        /// </summary>
        public ISheetItem SheetItem { get; private set; }

        /// <summary>
        /// Gets a value indicating whether or not this sheet has any sibling sheets.
        /// </summary>
        public bool HasSiblingSheets { get; private set; }

        IImage image;
        /// <summary>
        /// Gets or sets the preview image that is being displayed for this image ViewModel.
        /// </summary>
        public IImage Image
        {
            get
            {
                // Reading a disposed image throws instead of handing it to the UI, so disposal
                // order matters.
                if (image != null && image.IsDisposed)
                    throw new InvalidOperationException("Trying to return a disposed image.");

                return image;
            }

            private set { image = value; }
        }

        readonly SerialDisposable itemImageSubscriptions = new SerialDisposable();
        readonly SerialDisposable collectionChangedSubscription = new SerialDisposable();

        /// <summary>
        /// Gets the CancellationToken for this ViewModel used to cancel any image fetching still in progress.
        /// </summary>
        public CancellationToken CancellationToken { get { return this.cancellationTokenSource.Token; } }
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public bool DisplaysGallery { get { return this.SheetItemCollection.LayoutAttributes.DisplaysGallery; } }

        public bool SupportsOffline 
        { 
            get
            {
                return FeatureFlags.OfflineModeEnabled && this.offlineCommandHandler != null;
            }
        }

        public ErrorDisplayInfo ErrorDisplayInfo { get; private set; }

        /// <summary>
        /// Indicates whether or not the InteractCommand can be issued in the current state (that we have in interactive URL).
        /// </summary>
        public event Action<bool> CanRefreshChanged;

        bool canRefresh = true;

        public bool CanRefresh 
        { 
            get
            {
                return canRefresh;
            }

            set
            {
                if (canRefresh != value)
                {
                    canRefresh = value;
                    if (CanRefreshChanged != null)
                        CanRefreshChanged(value);
                }
            }
        }

        /// <summary>
        /// -1 means no image is currently shown for any item index.
        /// </summary>
        int imageItemIndex = -1;

        /// <summary>
        /// Construct an ImageViewModel.
        /// </summary>
        /// <param name="pageIndex">The index of the page this ImageViewModel's image corresponds to in the containing collection.
        /// This is needed because with vertically scrolling collections, each preview is its own ViewModel and itemIndex is always 0.
        /// With horizontally scrolling collections, the entire collection is one ViewModel so itemIndex needs to be tracked.</param>
        /// <param name="sheetItemCollection">The collection that the item at itemIndex is within.</param>
        /// <param name="itemIndex">The index of this image within all items.</param>
        /// <param name="sheetItem">The sheet whose preview this ViewModel will be displaying.</param>
        /// <param name="hasSiblingSheets">Indicates whether or not this sheet has any siblings.</param>
        /// <param name="interactiveViewCapabilities">Describes what actions are available from the interactive view.</param>
        /// <param name="interactCommandHandler">Handler invoked to respond to an interact command.</param>
        public ImageViewModel(int pageIndex, SheetItemCollection sheetItemCollection, int itemIndex, ISheetItem sheetItem, bool hasSiblingSheets, InteractiveViewCapabilities interactiveViewCapabilities = null, ICommandHandler<InteractCommand> interactCommandHandler = null, ICommandHandler<LoadOfflineCommand> offlineCommandHandler = null)
        {
			if (pageIndex < 0)
				throw new ArgumentOutOfRangeException("pageIndex");

			if (sheetItemCollection == null)
				throw new ArgumentNullException("sheetItemCollection");

			if (itemIndex < 0)
				throw new ArgumentOutOfRangeException("itemIndex");

			if (sheetItem == null)
				throw new ArgumentNullException("sheetItem");

			this.PageIndex = pageIndex;
            this.SheetItemCollection = sheetItemCollection;
            this.ItemIndex = itemIndex;
            this.workbook = sheetItem as Workbook;
            // This stores the primary sheet and not sheetItem itself. The workbook field is set
            // only when sheetItem is a Workbook, and is null otherwise.
            this.SheetItem = sheetItem.PrimarySheet;
            this.HasSiblingSheets = hasSiblingSheets;
            this.interactiveViewCapabilities = interactiveViewCapabilities;
            this.interactCommandHandler = interactCommandHandler;
            this.offlineCommandHandler = offlineCommandHandler;

        }

        /// <summary>
        /// Constructs a new ViewModel to replace the old one because of a device rotation and thus a potential collection rebuild.
        /// </summary>
        /// <param name="otherViewModel">The other view model.</param>
        public ImageViewModel(ImageViewModel otherViewModel) : this(otherViewModel.PageIndex, otherViewModel.SheetItemCollection, otherViewModel.ItemIndex, otherViewModel.workbook ?? otherViewModel.SheetItem, otherViewModel.HasSiblingSheets, otherViewModel.interactiveViewCapabilities, otherViewModel.interactCommandHandler, otherViewModel.offlineCommandHandler)
        {
            this.SheetItem = otherViewModel.SheetItem;
        }

        public ISheetItem GetSheetItem()
        {
            return this.SheetItemCollection.GetItem(this.ItemIndex);
        }

        /// <summary>
        /// Begin displaying the image managed by this ViewModel.
        /// </summary>
        public void BeginDisplayingImage()
        {
            // The error info starts as the generic message so the view has text to show even
            // before any error arrives.
            ErrorDisplayInfo = MapClientErrorCodeToErrorDisplayInfo(ClientErrorCode.Unspecified);
            // Every collection error reaches this handler, not only errors for this item, so an
            // error for any item clears this image.
            var sheetErrorSubscription = this.SheetItemCollection.ErrorRaised.Subscribe(exception => HandleImageLoadException(exception));

            var itemImageSubscription = this.SheetItemCollection.ItemImageLoaded.Where(eventArgs => eventArgs.ItemIndex == ItemIndex).Subscribe(eventArgs => HandleItemImageLoaded(eventArgs));

            // Assigning to a SerialDisposable disposes the previous subscriptions, so calling this
            // method again does not double-subscribe.
            this.itemImageSubscriptions.Disposable = new CompositeDisposable(sheetErrorSubscription, itemImageSubscription);

            // The async lambda is fire-and-forget, so exceptions from LoadImage are caught here
            // rather than observed by the subscriber.
            this.collectionChangedSubscription.Disposable = this.SheetItemCollection.CollectionChanged.Subscribe(async _ =>
            {
                try
                {
                    await HandleCollectionChanged();
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception exception)
                {
                    HandleImageLoadException(exception);
                }
            });
        }

        /// <summary>
        /// Cease displaying the image managed by this ViewModel and prepare to be disposed.
        /// </summary>
        public void EndDisplayingImage()
        {
            // The new token source has to be created after Cancel, so that later loads get a fresh
            // token that is not already cancelled.
            this.cancellationTokenSource.Cancel();
            this.cancellationTokenSource = new CancellationTokenSource();
            this.collectionChangedSubscription.Disposable = null;
            this.itemImageSubscriptions.Disposable = null;
        }

        /// <summary>
        /// Update this ViewModel to refer to the item at a different offset within its containing collection.
        /// </summary>
        /// <param name="index">The new item index. Must be less than the number of items in the containing collection.</param>
        public async Task SetItemIndex(int index)
        {
            // Setting the same index does not reload the image.
            if (this.ItemIndex == index)
                return;

            this.ItemIndex = index;
            this.SheetItem = this.SheetItemCollection.GetItem(this.ItemIndex);
            await LoadImage();
        }

        /// <summary>
        /// Load the image managed by this ViewModel.
        /// </summary>
        public async Task LoadImage()
        {
            // The index is captured before the await, so a SetItemIndex call during the load
            // cannot redirect this request.
            var requestedIndex = ItemIndex;

            // A null result means there is nothing to show. In that case the collection-changed
            // subscription is kept so it can retry.
            var loadedItem = await SheetItemCollection.LoadItem(requestedIndex, CancellationToken);
            if (loadedItem == null) 
                return;

            // If we were told that the server data collection was changed, don't wait for that subscription to handle a collection changed event.
            // We know the collection was changed because LoadItem told us so.
            this.collectionChangedSubscription.Disposable = null;

            if (requestedIndex >= this.SheetItemCollection.Count)
                throw new InvalidOperationException(string.Format("Expected item loaded by LoadItem to be present in the SheetItemCollection at {0}", requestedIndex));

            // The image arrives later through ItemImageLoaded. NoConstraint allows a cached image
            // to be used, whereas Refresh forces a trip to the server.
            this.SheetItemCollection.RequestItemImage(requestedIndex, CancellationToken, CacheFreshness.Recent, true);
        }

        /// <summary>
        /// Navigates from the view to the interactive view.
        /// </summary>
        /// <param name="context">View transition context.</param>
        public void NavigateToInteractiveView(IViewTransitionContext context)
        {
            var interactCommand = new InteractCommand(this.SheetItem.PrimarySheet, workbook, this.SheetItemCollection, interactiveViewCapabilities, HasSiblingSheets, this.SheetItemCollection.LayoutAttributes.DisplaysGallery, context);
            // Throws NullReferenceException if no interact handler was supplied.
            interactCommandHandler.Handle(interactCommand);
        }

        /// <summary>
        /// Navigates from the cached view to the offline view.
        /// </summary>
        /// <param name="context">View transition context.</param>
        public void NavigateToOffline(IViewTransitionContext context)
        {
            // Throws NullReferenceException if no offline handler was supplied. Check
            // SupportsOffline before calling.
            var offlineCommand = new LoadOfflineCommand(this.SheetItem, context);
            offlineCommandHandler.Handle(offlineCommand);
        }

        /// <summary>
        /// Refresh this ViewModel's image.
        /// </summary>
        public void Refresh()
        {
            // Refreshing stays disabled until an image or a client error arrives and sets it back
            // to true.
            CanRefresh = false;
            this.SheetItemCollection.RequestItemImage(ItemIndex, CancellationToken, CacheFreshness.AlwaysRefresh, true);
        }

        /// <summary>
        /// Returns 1 when the image already fits. For example, a view 400 wide with a margin of 20
        /// leaves 360, so an image 720 wide gets a scale of 0.5. A margin wider than half the view
        /// gives a negative scale.
        /// </summary>
        public static float CalculateImageScaleToFitWidth(float viewWidth, float marginWidth, float imageWidth, float imageHeight)
        {
            float viewWidthWithMargin = viewWidth - marginWidth * 2;

            if (imageWidth <= viewWidthWithMargin)
                return 1;

            return viewWidthWithMargin / imageWidth;
        }

        public static float CalculateImageScaleMax(float minimumScale)
        {
            // The maximum is twice the fit scale but never less than 1. For example, 0.3 gives 1
            // and 0.8 gives 1.6.
            return Math.Max(minimumScale * 2, 1);
        }

        /// <summary>
        /// Occurs when there has been a change to the sheets in the containing <see cref="SheetItemCollection"/>.
        /// </summary>
        private async Task HandleCollectionChanged()
        {
            await LoadImage();
            
            // We just loaded the data for the item we're supposed to display, so don't listen for more collection changed events.
            collectionChangedSubscription.Disposable = null;
        }

        /// <summary>
        /// Occurs when the containing <see cref="SheetItemCollection"/> updates an image.
        /// </summary>
        private void HandleItemImageLoaded(ItemImageLoadedEventArgs eventArgs)
        {
            var newImage = eventArgs.Image;

            var oldImage = Image;
            var oldIndex = imageItemIndex;

            if (newImage == null)
                return;

            if (newImage.IsDisposed)
                throw new InvalidOperationException("Updating with disposed image.");

            // The same image is kept when the index and the server update time are unchanged, but
            // ImageLoaded still fires with the new image.
            if (Image == null || oldIndex != eventArgs.ItemIndex || Image.ServerUpdateTime != newImage.ServerUpdateTime)
                Image = newImage;

            // The index must be recorded before raising the event, so that handlers reading state
            // see the new index.
            imageItemIndex = eventArgs.ItemIndex;

            if (ImageLoaded != null)
                ImageLoaded(eventArgs.ItemIndex, newImage, oldIndex, oldImage);

            CanRefresh = true;
        }

        private void HandleImageLoadException(Exception exception)
        {
            var imageFetchException = exception as ImageFetchException;

            // Only an ImageFetchException that wraps a ClientException changes the displayed
            // state. Other errors are ignored.
            if (imageFetchException == null) 
                return;

            var clientException = imageFetchException.InnerException as ClientException;
            if (clientException != null)
            {
                ErrorDisplayInfo = MapClientErrorCodeToErrorDisplayInfo(clientException.ErrorCode);
                var oldImage = image;
                var oldIndex = imageItemIndex;
                // The image reference is dropped without disposing it.
                Image = null;
                imageItemIndex = -1;
                CanRefresh = true;
                // An index of -1 with a null image tells listeners that the image was cleared.
                if (ImageLoaded != null)
                    ImageLoaded(-1, null, oldIndex, oldImage);
            }
        }

        private static ErrorDisplayInfo MapClientErrorCodeToErrorDisplayInfo(ClientErrorCode errorCode)
        {
            var errorTitle = Strings.SheetPreviewImageErrorTitle;
            string errorDetail;
            switch (errorCode)
            {
                case ClientErrorCode.SheetImageViewError:
                    errorDetail = String.Format("{0}\n\n{1}", Strings.SheetPreviewImageViewErrorDetail, Strings.SheetPreviewTapThroughMessage);
                    break;
                case ClientErrorCode.SheetImageDataSourceError:
                    errorDetail = String.Format("{0}\n\n{1}", Strings.SheetPreviewImageDataSourceErrorDetail, Strings.SheetPreviewTapThroughMessage);
                    break;
                default:
                    errorDetail = String.Format("{0}\n\n{1}", Strings.SheetPreviewImageErrorDetail, Strings.SheetPreviewTapThroughMessage);
                    break;
            }
            return new ErrorDisplayInfo(errorTitle, errorDetail);
        }

        public void Dispose()
        {
            collectionChangedSubscription.Dispose();
            itemImageSubscriptions.Dispose();
            // Only the current image is disposed. The cancellation token source is not disposed
            // here.
            image?.Dispose();
            image = null;
        }
    }
}
