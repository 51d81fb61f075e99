/*
 * Page fragment for a workbook. Like the sheet page, it resolves its IImageViewModel from
 * ViewModelStore and nests a PreviewImageFragment sharing that model. It also adds a sheets menu
 * action that opens a sheet selector dialog. While started, it subscribes to selection events of
 * the model's child sheet collection so that a chosen sheet becomes the model's current index.
 */
using System;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.UI;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public class PreviewWorkbookFragment : BaseFragment
    {
        private IImageViewModel viewModel;
        private SheetSelectorDialogFragment sheetSelectorDialogFragment;

        /// <summary>
        /// Holds the one live selection subscription; assigning a new value disposes the previous
        /// one.
        /// </summary>
        private readonly SerialDisposable childItemSelectedDisposable = new SerialDisposable();

        public static PreviewWorkbookFragment Create(String viewModelStoreKey)
        {
            PreviewWorkbookFragment instance = new PreviewWorkbookFragment();

            // Supply viewModelStoreKey input as an argument.
            Bundle bundle = new Bundle();
            bundle.PutString(IntentParams.ViewModelStoreKey, viewModelStoreKey);
            instance.Arguments = bundle;

            return instance;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            viewModel = LoadViewModel(savedInstanceState);

            // Needed for the fragment to receive OnPrepareOptionsMenu and OnOptionsItemSelected.
            HasOptionsMenu = true;
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.preview_workbook_fragment, container, false);

            if (viewModel is ImageViewModel imageViewModel)
            {
                var fragment = PreviewImageFragment.Create(ViewModelStore.Save<Func<IImageViewModel>>(
                    () => imageViewModel));
                ChildFragmentManager.BeginTransaction().Replace(Resource.Id.preview_workbook_fragment, fragment)
                    .Commit();
            }

            return view;
        }

        /// <summary>
        /// Subscribes here and disposes in OnStop, so selection events are handled only while the
        /// fragment is started; a missing model or collection leaves the subscription slot empty.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            // Observe selection events coming from the child sheet collection.
            childItemSelectedDisposable.Disposable = viewModel?.SheetItemCollection?.ItemSelected
                .Subscribe(HandleChildItemSelected);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            // Enable menu item.
            var sheetSelectorMenuItem = menu.FindItem(Resource.Id.action_sheets);
            // The null-conditional call tolerates a menu that lacks the sheets item.
            sheetSelectorMenuItem?.SetEnabled(true);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The sheets action opens the selector and consumes the event; other items go to
                // the base handling.
                case Resource.Id.action_sheets:
                    PresentSheetSelector();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override void OnStop()
        {
            base.OnStop();

            // Setting null disposes the current subscription, stopping HandleChildItemSelected
            // until the next OnStart.
            childItemSelectedDisposable.Disposable = null;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Stores the model again and records the key, which LoadViewModel falls back to when
            // Arguments carry none.
            var stateKey = ViewModelStore.Save(() =>
            {
                return viewModel;
            });

            outState.PutString(IntentParams.ViewModelStoreKey, stateKey);
        }

        #region private helper methods
        private IImageViewModel LoadViewModel(Bundle savedInstanceState)
        {
            // Arguments take priority; saved state is required only if they carry no key.
            var viewModelStoreKey = Arguments.GetString(IntentParams.ViewModelStoreKey);
            if (viewModelStoreKey == null)
            {
                if (savedInstanceState == null)
                {
                    throw new ArgumentNullException(nameof(savedInstanceState));
                }

                viewModelStoreKey = savedInstanceState.GetString(IntentParams.ViewModelStoreKey);
            }

            if (viewModelStoreKey == null)
            {
                throw new ArgumentException("viewModelStoreKey is not included in the bundle");
            }

            var viewModelAccessor = ViewModelStore.Load<Func<IImageViewModel>>(viewModelStoreKey);
            if (viewModelAccessor == null)
            {
                // With no store entry the app is reset and a no-op model keeps creation going.
                ResetApp();
                return new NoOpImageViewModel();
            }

            var viewModel = viewModelAccessor();
            if (viewModel == null)
            {
                throw new ArgumentException("ViewModelStore did not return a valid IImageViewModel");
            }

            return viewModel;
        }

        private void PresentSheetSelector()
        {
            // The dialog is created once with the collection and item of the first call and reused
            // for later presentations.
            if (sheetSelectorDialogFragment == null)
            {
                sheetSelectorDialogFragment = new SheetSelectorDialogFragment(viewModel.SheetItemCollection, viewModel.SheetItem);
            }

            sheetSelectorDialogFragment.Show(FragmentManager, "DialogFragment");
        }

        private async void HandleChildItemSelected(ItemSelectedEventArgs<ISheetItem> args)
        {
            // Forwards the chosen index from the event to the model and awaits its update.
            await viewModel.SetItemIndex(args.SelectedIndex);
        }
        #endregion
    }
}
