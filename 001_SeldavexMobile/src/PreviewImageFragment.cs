/*
 * Shows one image from an image view model that is looked up in ViewModelStore by key, taken
 * either from Create or from the key saved in the instance state. Three frames share the screen,
 * loading, image and error, and showing the image or the error hides the other frames. OnStart
 * subscribes to the view model, begins display and either shows an already loaded image or starts
 * loading; OnStop undoes the subscriptions and ends display. Loaded images arrive through
 * ImageLoaded, handled on the UI thread, and taps on the frames navigate to the interactive view.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using Seldavex.Mobile.BeigeWall;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.UI;
using Seldavex.Mobile.ViewModel;
using UK.CO.Senab.Photoview;

namespace Seldavex.Mobile
{
    public class PreviewImageFragment : BaseFragment, View.IOnClickListener, PhotoViewAttacher.IOnPhotoTapListener
    {
        #region Member Variables

        IImageViewModel viewModel;

        View view;

        TextView titleTextView;
        TextView lastUpdatedTextView;

        PhotoView imageView;

        ViewGroup errorViewFrame;
        ViewGroup imageViewFrame;
        ViewGroup loadingViewFrame;

        BeigeWallErrorView errorView;

        #endregion

        #region Constructors

        /// <summary>
        /// The key must be non-null or SetViewModel throws; an unknown key yields a fragment with a
        /// no-op view model.
        /// </summary>
        public static PreviewImageFragment Create(string viewModelStoreKey)
        {
            var result = new PreviewImageFragment();
            result.SetViewModel(viewModelStoreKey);
            return result;
        }

        #endregion

        #region Override Methods

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // On re-creation the platform builds the fragment without Create, so the key written
            // by OnSaveInstanceState supplies the view model; without saved state the one from
            // Create is kept.
            var savedPersistentState = savedInstanceState?.GetString(IntentParams.ViewModelStoreKey);
            if(savedPersistentState != null)
            {
                SetViewModel(savedPersistentState);
            }

            // Required for OnCreateOptionsMenu and OnPrepareOptionsMenu to be called for this
            // fragment.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = inflater.Inflate(Resource.Layout.preview_image_fragment, container, false);
            titleTextView = root.FindViewById<TextView>(Resource.Id.preview_image_fragment_title);
            lastUpdatedTextView = root.FindViewById<TextView>(Resource.Id.preview_image_fragment_last_updated);
            imageView = root.FindViewById<PhotoView>(Resource.Id.preview_image_fragment_image_view);
            errorViewFrame = root.FindViewById<ViewGroup>(Resource.Id.preview_image_fragment_error_view_layout);
            imageViewFrame = root.FindViewById<ViewGroup>(Resource.Id.preview_image_fragment_image_view_layout);
            loadingViewFrame = root.FindViewById<ViewGroup>(Resource.Id.preview_image_fragment_loading_view_layout);

            // The error view is built separately and added to the error frame; ShowErrorView and
            // HideErrorView drive its visibility.
            errorView = new BeigeWallErrorView(inflater, container, false);
            errorViewFrame.AddView(errorView.View);
            // Start with error and image hidden; OnStart then shows the loading frame.
            HideErrorView();
            HideImageView();

            // Kept so HandleImageLoaded can post work to the UI thread through it.
            view = root;

            return root;
        }

        /// <summary>
        /// A user has tapped on an image
        /// </summary>
        /// <param name="view">The ImageView that received the tap</param>
        /// <param name="x">The horizontal position of the tap inside the ImageView</param>
        /// <param name="y">The vertical position of the tap inside the ImageView</param>
        public void OnPhotoTap(View view, float x, float y)
        {
            // Photo taps navigate the same way as taps on the loading and error frames.
            OnClick(view);
        }

        public override async void OnStart()
        {
            base.OnStart();

            ShowLoadingView();

            // Subscribed before display begins so the handler is already attached when the view
            // model starts delivering images.
            viewModel.ImageLoaded += HandleImageLoaded;
            viewModel.BeginDisplayingImage();
            viewModel.CanRefreshChanged += HandleCanRefreshChanged;

            titleTextView.Text = viewModel.SheetItem.Name;
            // Without an image the loading frame stays up and the last-updated label is hidden;
            // with one, the existing image is shown at once.
            if(viewModel.Image == null)
            {
                UpdateLastUpdatedText();
            }
            else
            {
                UpdateContent(viewModel.Image);
            }

            if(viewModel.CanRefresh)
            {
                // Cleared before the load so OnPrepareOptionsMenu reports refresh as unavailable
                // meanwhile; the result comes back through ImageLoaded, not the return value.
                viewModel.CanRefresh = false;
                await viewModel.LoadImage();
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            var item = menu.FindItem(Resource.Id.action_refresh);
            // Inflates the menu only when the refresh item is missing, so repeated calls do not
            // add it twice.
            if(item == null)
            {
                inflater.Inflate(Resource.Menu.preview_image_menu, menu);
                item = menu.FindItem(Resource.Id.action_refresh);
            }

            var collection = viewModel?.SheetItemCollection;
            // Refresh is hidden for gallery layouts; with no view model or collection the item
            // keeps its inflated visibility.
            if(collection != null)
            {
                var shouldShow = !collection.LayoutAttributes.DisplaysGallery;
                item?.SetVisible(shouldShow);
            }
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            var item = menu.FindItem(Resource.Id.action_refresh);
            // Runs again after HandleCanRefreshChanged invalidates the menu, so the item tracks
            // CanRefresh.
            item?.SetEnabled(viewModel.CanRefresh);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            if(id == Resource.Id.action_refresh)
            {
                Log.Debug(this, $"OnOptionsItemSelected ({viewModel.PageIndex}, {viewModel.ItemIndex})");

                Refresh();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Tap listeners are attached only between resume and pause, so taps on a paused
            // fragment do not navigate.
            EnableTapListeners();
        }

        public override void OnPause()
        {
            base.OnPause();
            DisableTapListeners();
        }

        public override void OnStop()
        {
            base.OnStop();
            // Mirrors OnStart, detaching both handlers so a stopped fragment gets no view model
            // callbacks.
            viewModel.CanRefreshChanged -= HandleCanRefreshChanged;
            viewModel.EndDisplayingImage();
            viewModel.ImageLoaded -= HandleImageLoaded;
        }

        public override void OnDestroyView()
        {
            // The bitmap is cleared before the PhotoView wrapper is disposed, and both happen
            // before the base tears the view down.
            imageView.SetImageBitmap(null);
            imageView.Dispose();

            base.OnDestroyView();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Stores a factory that returns this fragment's view model field when called; OnCreate
            // reads the key back after re-creation.
            var viewModelStoreKey = ViewModelStore.Save<Func<IImageViewModel>>(() => viewModel);
            outState.PutString(IntentParams.ViewModelStoreKey, viewModelStoreKey);
        }

        #endregion

        private void EnableTapListeners()
        {
            imageView.OnPhotoTapListener = this;
            errorViewFrame.SetOnClickListener(this);
            loadingViewFrame.SetOnClickListener(this);
        }

        private void DisableTapListeners()
        {
            imageView.OnPhotoTapListener = null;
            errorViewFrame.SetOnClickListener(null);
            loadingViewFrame.SetOnClickListener(null);
        }

        #region View State

        private void ShowLoadingView()
        {
            loadingViewFrame.Visibility = ViewStates.Visible;
        }

        private void HideLoadingView()
        {
            loadingViewFrame.Visibility = ViewStates.Gone;
        }

        #endregion

        #region Public Interface

        public void OnClick(View view)
        {
            var presentingActivity = Activity;
            // A detached fragment has no activity to start the transition from, so the tap is
            // ignored.
            if(presentingActivity == null)
            {
                return;
            }
            var context = new ActivityTransitionContext(presentingActivity);
            viewModel.NavigateToInteractiveView(context);
        }

        #endregion

        #region Helper Methods

        private void SetViewModel(string viewModelStoreKey)
        {
            if(viewModelStoreKey == null)
            {
                throw new ArgumentException("viewModelStoreKey cannot be null");
            }

            var factory = ViewModelStore.Load<Func<IImageViewModel>>(viewModelStoreKey, true);
            // A missing factory calls ResetApp and installs a no-op view model so the lifecycle
            // methods still have an object to call; a factory returning null throws instead.
            if(factory == null)
            {
                ResetApp();
                this.viewModel = new NoOpImageViewModel();
                return;
            }

            var viewModel = factory();
            if(viewModel == null)
            {
                throw new ArgumentException("ViewModelStore did not return a valid ImageViewModel");
            }

            this.viewModel = viewModel;
        }

        private void Refresh()
        {
            // Runs the view model refresh off the UI thread; results come back through
            // ImageLoaded, which posts to the UI thread.
            Task.Run(() =>
            {
                Log.Debug(this, $"Refresh ({viewModel.PageIndex}, {viewModel.ItemIndex})");
                viewModel.Refresh();
            });
        }

        #endregion

        #region View Model Interaction

        void HandleCanRefreshChanged(bool canRefresh)
        {
            // Activity is null while detached; invalidating makes the host call
            // OnPrepareOptionsMenu again.
            Activity?.InvalidateOptionsMenu();
        }

        void HandleImageLoaded(int newItemIndex, IImage newImage, int previousItemIndex, IImage previousImage)
        {
            // The event can arrive off the UI thread, so the work is posted to the root view and
            // dropped if the fragment was destroyed meanwhile.
            view.Post(() =>
            {
                if(IsDestroyed)
                {
                    return;
                }

                // A null image shows the error. Otherwise the view updates when there is no
                // previous image, the item index changed or the server update time differs.
                // Example: previous item 3 and new item 3 with the same ServerUpdateTime log NO
                // UPDATE and keep the current picture.
                if(newImage == null)
                {
                    Log.Debug(this, $"HandleImageLoaded ({viewModel.PageIndex}, {viewModel.ItemIndex}, {newItemIndex}) ERROR");
                    ShowErrorView();
                }
                else if(previousImage == null || newItemIndex != previousItemIndex || newImage.ServerUpdateTime != previousImage.ServerUpdateTime)
                {
                    Log.Debug(this, $"HandleImageLoaded ({viewModel.PageIndex}, {viewModel.ItemIndex}, {newItemIndex}) UPDATE");
                    UpdateContent(newImage);
                }
                else
                {
                    Log.Debug(this, $"HandleImageLoaded ({viewModel.PageIndex}, {viewModel.ItemIndex}, {newItemIndex}) NO UPDATE");
                }
            });
        }

        #endregion

        #region View Updates

        void UpdateContent(IImage image)
        {
            // Title and last-updated label are refreshed along with the image so they describe the
            // image just loaded.
            HideErrorView();
            HideLoadingView();

            SetImage(image);
            titleTextView.Text = viewModel.SheetItem.Name;
            UpdateLastUpdatedText();

            ShowImageView();
        }

        /// <remarks>
        /// The current design does not allow us to automatically update Images in place,
        /// so if this method is called more than once per Tab, it is a bug
        /// </remarks>
        void SetImage(IImage image)
        {
            // Loading goes through IPlatformImage; any other IImage throws NotSupportedException.
            var platformImage = image as IPlatformImage;
            if(platformImage == null)
            {
                throw new NotSupportedException("Image expected to implement the IPlatformImage interface.");
            }

            // The old bitmap is cleared before loading so the previous picture is not left in
            // view; ShowErrorView is handed to the loader as a callback.
            imageView.SetImageBitmap(null);
            platformImage.LoadIntoView(imageView, null, ShowErrorView);
        }

        void UpdateLastUpdatedText()
        {
            // The label is blank and hidden without a view model or image, or in a gallery;
            // otherwise it shows the fetch time converted to local time in short-time form.
            if(viewModel == null || viewModel.Image == null || viewModel.DisplaysGallery)
            {
                lastUpdatedTextView.Text = "";
                lastUpdatedTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                lastUpdatedTextView.Visibility = ViewStates.Visible;
                var displayName = Strings.LastFetchLabel(viewModel.Image.ServerUpdateTime.LocalDateTime, DateTemplate.ShortTime);
                Log.Debug(this, $"UpdateLastUpdatedText ({viewModel.PageIndex}, {viewModel.ItemIndex}) '{displayName}'");
                lastUpdatedTextView.Text = displayName;
            }
        }

        #endregion

        #region Error View

        void ShowErrorView()
        {
            var title = viewModel.ErrorDisplayInfo.ErrorTitle;
            var message = viewModel.ErrorDisplayInfo.ErrorDetails;

            ShowErrorView(title, message);
        }

        void ShowErrorView(string title, string message)
        {
            HideImageView();
            HideLoadingView();
            errorView.Title = title;
            errorView.Message = message;
            errorView.ActionType = BeigeWallErrorActionType.None;
            errorViewFrame.Visibility = ViewStates.Visible;
            errorView.Show();               // << This line of code is critical to refresh the BindingContext of the BeigeWallView
        }

        void HideErrorView()
        {
            errorView.Hide();
            errorViewFrame.Visibility = ViewStates.Gone;
        }

        #endregion

        #region Image View

        void ShowImageView()
        {
            // Showing the image hides the error and loading frames, so only the image frame
            // remains visible.
            HideErrorView();
            HideLoadingView();
            imageViewFrame.Visibility = ViewStates.Visible;
        }

        void HideImageView()
        {
            imageViewFrame.Visibility = ViewStates.Gone;
        }

        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                // ImageLoaded is detached here as well, covering disposal that happens without a
                // matching OnStop.
                viewModel.ImageLoaded -= HandleImageLoaded;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
