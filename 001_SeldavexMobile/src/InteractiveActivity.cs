/*
 * Hosts an interactive sheet screen: it reads a store key from the launching intent, pulls a
 * view-model factory from ViewModelStore and builds the view model before the base activity is
 * created. It then places the interactive fragment, or reuses the one restored after recreation.
 * Fragments reach the view model, current user, sheet and page URL through the container
 * interfaces it implements. Choosing comments layers a comments fragment over the hidden
 * interactive one.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.UI;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    /// <summary>
    /// Rotation and screen-size changes are delivered to the running activity instead of recreating
    /// it.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class InteractiveActivity : BaseActivity, IInteractiveViewModelProvider, IInteractiveFragmentContainer, ICommentsFragmentContainer
    {
        private InteractiveFragment interactiveFragment;
        private IInteractiveViewModel viewModel;
        protected override int LayoutResource => Resource.Layout.interactive_activity;
        protected override bool AppDrawerEnabled => false;
        protected override bool ToolbarEnabled => true;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The view model is loaded before base.OnCreate so it is set before fragments restored
            // there call GetInteractiveViewModel, and before Title reads it.
            LoadViewModels();
            base.OnCreate(savedInstanceState);

            // With the native toolbar shown, the activity title is left empty; otherwise it is the
            // sheet name.
            Title = viewModel.ShouldShowNativeToolbar ? "" : viewModel.CurrentSheet.Name;
            Initialize(savedInstanceState);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            if (id == global::Android.Resource.Id.Home)
            {
                // Returning false for Home skips the base handling, so this activity does not
                // consume the press.
                return false;
            }
            return base.OnOptionsItemSelected(item);
        }

        void LoadViewModels()
        {
            var bundle = Intent.Extras;
            var key = IntentParams.ViewModelStoreKey;

            if (bundle == null)
                throw new ArgumentNullException("bundle");

            if (!bundle.ContainsKey(key))
                throw new ArgumentException("viewModelStoreKey is not included in the bundle");

            // Only a key missing from ViewModelStore reaches this fallback, since a missing bundle
            // or key already threw above.
            if (bundle == null ||
                !bundle.ContainsKey(key) ||
                !ViewModelStore.ContainsKey<Func<IInteractiveViewModel>>(bundle.GetString(key)))
            {
                this.ResetApp();
                this.viewModel = NoOpInteractiveViewModel.Instance;
                return;
            }

            var vm_function = ViewModelStore.Load<Func<IInteractiveViewModel>>(bundle.GetString(key), true);
            viewModel = vm_function();

            if (viewModel == null)
                throw new ArgumentException("ViewModelStore did not return a valid InteractiveViewModel");
        }

        private void Initialize(Bundle savedInstanceState)
        {
            // After a recreate the fragment manager restores the retained fragment itself, so
            // adding a new one would stack a duplicate; the restored one is looked up instead.
            if (savedInstanceState != null)
            {
                Log.Info(this, "OnCreate savedInstanceState is not null, returning...");
                interactiveFragment = (InteractiveFragment)SupportFragmentManager.FindFragmentByTag("InteractiveFragment");
                return;
            }

            interactiveFragment = new InteractiveFragment();
            // Retaining the instance keeps this fragment alive when the activity is recreated,
            // which is what the tag lookup above relies on.
            interactiveFragment.RetainInstance = true;

            // The tag must match the string passed to FindFragmentByTag.
            SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.interactive_activity_fragment_layout, interactiveFragment, "InteractiveFragment")
                .CommitAllowingStateLoss();
        }

        public IInteractiveViewModel GetInteractiveViewModel()
        {
            return viewModel;
        }

        public void OnCommentsOptionSelected()
        {
            var commentsFragment = new CommentsFragment();
            commentsFragment.RetainInstance = true;
            // Hiding instead of replacing keeps the interactive fragment's state, and the
            // back-stack entry lets Back remove the comments fragment and show it again.
            SupportFragmentManager.BeginTransaction()
                .Hide(interactiveFragment)
                .Add(Resource.Id.interactive_activity_fragment_layout, commentsFragment, "CommentsFragment")
                .AddToBackStack(null)
                .CommitAllowingStateLoss();
        }

        public Domain.User GetCurrentUser()
        {
            return viewModel.Capabilities.CurrentUser;
        }

        public Domain.Sheet GetCurrentSheet()
        {
            return viewModel.CurrentSheet;
        }

        public Uri GetCurrentUrl()
        {
            return interactiveFragment.GetCurrentUrl();
        }
    }
}
