/*
 * Page fragment for a single sheet. It resolves its IImageViewModel from ViewModelStore by key,
 * then nests a PreviewImageFragment that receives the same model instance under a newly saved key.
 * On save it stores the model again so the key in outState can be resolved after recreation.
 */
using System;
using Android.OS;
using Android.Views;

namespace Seldavex.Mobile
{
    using Seldavex.Mobile.UI;
    using Seldavex.Mobile.ViewModel;

    public class PreviewSheetFragment : BaseFragment
    {
        private IImageViewModel viewModel;

        public static PreviewSheetFragment Create(String viewModelStoreKey)
        {
            PreviewSheetFragment instance = new PreviewSheetFragment();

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
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.preview_sheet_fragment, container, false);

            // Only a concrete ImageViewModel gets an image child; other IImageViewModel
            // implementations leave the container empty.
            if (viewModel is ImageViewModel imageViewModel)
            {
                // The new closure returns the already loaded instance, so parent and child share
                // one model.
                var fragment = PreviewImageFragment.Create(ViewModelStore.Save<Func<IImageViewModel>>(
                    () => imageViewModel));
                ChildFragmentManager.BeginTransaction().Replace(Resource.Id.preview_sheet_fragment, fragment)
                    .Commit();
            }

            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            var stateKey = ViewModelStore.Save(() =>
            {
                return viewModel;
            });

            outState.PutString(IntentParams.ViewModelStoreKey, stateKey);
        }

        private IImageViewModel LoadViewModel(Bundle savedInstanceState)
        {
            // Unlike PreviewFragment, the key in Arguments takes priority; saved state is read
            // only when Arguments lack it, and then it must exist.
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
            // When the store has no entry for the key, the app is reset and a no-op model is used
            // instead.
            if (viewModelAccessor == null)
            {
                ResetApp();
                return new NoOpImageViewModel();
            }

            var viewModel = viewModelAccessor();
            // A stored factory that returns null is treated as invalid input.
            if (viewModel == null)
            {
                throw new ArgumentException("ViewModelStore did not return a valid ImageViewModel");
            }

            return viewModel;
        }
    }
}
