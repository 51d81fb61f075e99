/*
 * Shows a document's sheet items as swipeable pages. Its view model is looked up in ViewModelStore
 * by a key passed in the arguments or saved state. OnCreateView builds a PreviewPagerAdapter from
 * the model's collection and command handlers, and OnStart returns the pager to the model's
 * current index. Page changes are written back through ChangeCurrentItem, and OnSaveInstanceState
 * stores the model again under a fresh key so recreation can find it.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.UI;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
	using static Log;

    public class PreviewFragment : BaseFragment, ViewPager.IOnPageChangeListener
    {
        private Context attachedContext;
        private ViewPager viewPager;

        private IPreviewViewModel viewModel;

        /// <summary>
        /// Factory that carries the store key in Arguments, the bundle LoadViewModel reads when no
        /// saved state exists.
        /// </summary>
        public static PreviewFragment Create(String viewModelStoreKey)
        {
            PreviewFragment instance = new PreviewFragment();

            Bundle bundle = new Bundle();
            bundle.PutString(global::Seldavex.Mobile.UI.IntentParams.ViewModelStoreKey, viewModelStoreKey);
            instance.Arguments = bundle;

            return instance;
        }

#pragma warning disable 618
        /// <summary>
        /// The deprecated Activity overload and the Context overload both funnel into
        /// OnAttachHelper, so attachedContext is set whichever one the platform calls.
        /// </summary>
        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);

            OnAttachHelper(activity);
        }
#pragma warning restore 618

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            OnAttachHelper(context);
        }

        void OnAttachHelper(Context context)
        {
            this.attachedContext = context;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            viewModel = LoadViewModel(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.preview_fragment, container, false);

            viewPager = view.FindViewById<ViewPager>(Resource.Id.preview_view_pager);
            PreviewPagerAdapter viewPagerAdapter = new PreviewPagerAdapter(ChildFragmentManager, viewModel.SheetItemCollection,
                                                                           viewModel.InteractiveViewCapabilities, viewModel.InteractCommandHandler,
                                                                           viewModel.LoadOfflineCommandHandler);
            viewPager.Adapter = viewPagerAdapter;
            viewPager.AddOnPageChangeListener(this);

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();

            // The title is cleared before the guards, so it happens even when the pager or model
            // is not ready.
            SetTitle("");

            if (viewPager == null || viewPager.Adapter == null)
            {
                return;
            }

            if (viewModel == null || viewModel.SheetItemCollection == null)
            {
                return;
            }

            // Passing false jumps straight to the page without a scroll animation.
            viewPager.SetCurrentItem(viewModel.CurrentItemIndex, false);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Saves a closure returning the current model and records the returned key in
            // outState, which LoadViewModel prefers over Arguments on recreation.
            var stateKey = ViewModelStore.Save(() =>
            {
                return viewModel;
            });

            outState.PutString(global::Seldavex.Mobile.UI.IntentParams.ViewModelStoreKey, stateKey);
        }

        #region ViewPager.IOnPageChangeListener implementation
        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageSelected(int position)
        {
            // Keeps the model's current index in step with the pager, so OnStart can restore the
            // same page later.
            viewModel.ChangeCurrentItem(position);
            Debug(this, "switched to sheet {0}", position);
        }
        #endregion

        private void SetTitle(string title)
        {
            var activity = attachedContext as Activity;
            if (activity != null)
            {
                activity.Title = title;
            }
        }

        private IPreviewViewModel LoadViewModel(Bundle savedInstanceState)
        {
            // Saved state wins over Arguments, so a recreated fragment uses the key written by
            // OnSaveInstanceState.
            Bundle bundle = savedInstanceState ?? Arguments;

            if (bundle == null)
            {
                throw new ArgumentNullException(nameof(bundle));
            }

            var viewModelStoreKey = bundle.GetString(global::Seldavex.Mobile.UI.IntentParams.ViewModelStoreKey);
            if (viewModelStoreKey == null)
            {
                throw new ArgumentException("viewModelStoreKey is not included in the bundle");
            }

            var viewModelAccessor = ViewModelStore.Load<Func<IPreviewViewModel>>(viewModelStoreKey);
            // A missing store entry resets the app and returns a no-op model so the fragment can
            // still finish creating its view.
            if (viewModelAccessor == null)
            {
                ResetApp();
                return new NoOpPreviewViewModel();
            }

            var viewModel = viewModelAccessor();
            if (viewModel == null)
            {
                throw new ArgumentException("ViewModelStore did not return a valid PreviewViewModel");
            }

            return viewModel;
        }
    }
}
