/*
 * Shows an error title and message when the sheet item collection is empty or fails to load, and
 * tells the host container when to show or dismiss the error. The host is taken at attach time and
 * the collection is fetched from it once the view exists. An Rx pipeline over the collection's
 * page, change and fetch-error events then drives the text views and the container's ShowError and
 * DismissError on the main thread. A swipe-to-refresh wrapper asks the collection to refresh while
 * the fragment is resumed, and the collection is disposed with the view.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using System.Reactive.Threading;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.ViewModel;
using System.Threading;
using System.Reactive;
using Android.App;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;
using Android.Content;

namespace Seldavex.Mobile
{
	public class ErrorViewFragment : BaseFragment
	{
        /// <summary>
        /// Starts as Disposable.Empty so disposing it before a real subscription is assigned does
        /// nothing.
        /// </summary>
        IDisposable collectionChangedSubscription = Disposable.Empty;
        IDisposable refreshSubscription = Disposable.Empty;
        SwipeRefreshLayout swipeRefreshLayout;
        TextView errorTitleView;
        TextView errorMessageView;
        IErrorViewFragmentContainer fragmentContainer;
        SheetItemCollection collection;

		#pragma warning disable 0618 //This method is deprecated by sdkint 23.

		/// <summary>
		/// Both attach overloads run the same helper, which only assigns the container, so running
		/// it more than once leaves the same state.
		/// </summary>
		[Obsolete]
		public override void OnAttach(Activity activity)
		{
            base.OnAttach(activity);
            OnAttachHelper(activity);
		}

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            OnAttachHelper(context);
        }

        #pragma warning restore 0618

        /// <summary>
        /// Throws when the host does not implement IErrorViewFragmentContainer; every later use of
        /// fragmentContainer relies on this check.
        /// </summary>
        public void OnAttachHelper(Context context)
		{
            fragmentContainer = context as IErrorViewFragmentContainer;
            if (fragmentContainer == null)
            {
                throw new ArgumentException(nameof(context));
            }
        }

		/// <summary>
		/// Returns the SwipeRefreshLayout wrapper, not the inflated layout; the text views are
		/// looked up on the inflated layout first.
		/// </summary>
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            swipeRefreshLayout = new SwipeRefreshLayout(Context);
            View view = inflater.Inflate(Resource.Layout.error_view_fragment, container, false);
            swipeRefreshLayout.AddView(view);
            errorTitleView = view.FindViewById<TextView>(Resource.Id.error_view_fragment_error_title);
            errorMessageView = view.FindViewById<TextView>(Resource.Id.error_view_fragment_error_message);
            return swipeRefreshLayout;
		}

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            collection = fragmentContainer.GetSheetItemCollection();
            if (collection == null)
            {
                // With no collection no subscriptions are made, and OnDestroyView and the refresh
                // handler skip collection.
                return;
            }
            
            var errorSequence = GetErrorSequence(collection);
            
            collectionChangedSubscription = ConfigureErrorVisibilitySubscription(errorSequence);
        }

        /// <summary>
        /// Returns a sequence that errors if a ```CollectionViewModel```'s ```CollectionEmpty```
        /// event is raised or ```PageFetchError``` event is raised and it's Count property is 0.
        /// </summary>
        /// <returns>A hot sequence of exceptions.</returns>
        /// <param name="collectionViewModel">The view model.</param>
        private IObservable<Exception> GetErrorSequence<T>(ICollectionViewModel<T> collectionViewModel)
        {
            // A page addition or collection change counts as an empty error only if nothing is
            // loaded and no pages remain, e.g. Count 0 with HasMorePages false gives a
            // CollectionEmptyException, while Count 0 with HasMorePages true gives nothing.
            var emptyErrorSignal = Observable.Merge(
                collectionViewModel.PageAdded.Select(_ => Unit.Default),
                collectionViewModel.CollectionChanged.Select(_ => Unit.Default))
                .Where(_ => collectionViewModel.Count == 0 && !collectionViewModel.HasMorePages)
                .Select(_ => new CollectionEmptyException());

            // A fetch error arriving once items are loaded (Count above 0) is dropped here.
            var fetchErrorSignal = collectionViewModel.PageFetchError.Where(exception => collectionViewModel.Count == 0);

            return Observable.Merge(emptyErrorSignal, fetchErrorSignal);
        }

        private IDisposable ConfigureErrorVisibilitySubscription(IObservable<Exception> errorSequence)
        {
            var errorSignal = errorSequence.Select(exception =>
                ErrorDisplayInfoMapper.MapExceptionToErrorDisplayInfo(exception, fragmentContainer.IsCollectionFiltered(), fragmentContainer.GetCurrentCollectionType()))
                .Where(errorInfo => errorInfo != null);

            // Pairs each event with the next one, errors as true and collection changes as false,
            // so only an error directly followed by a change, the pair [true, false], produces a
            // reset; [false, false] and [true, true] produce none.
            var resetErrorSignal = errorSequence.Select(_ => true)
                .Merge(collection.CollectionChanged.Select(_ => false))
                .Buffer(2, 1)
                .Where(pair => pair[0] && !pair[1])
                .Select(_ => Unit.Default);

            // A reset travels as a null display info; mapper nulls were filtered out above, so
            // here null can only mean dismiss.
            var displayInfoObs = errorSignal.Merge(resetErrorSignal.Select(_ => (ErrorDisplayInfo)null));

            var errorObserver = displayInfoObs.ObserveOnMainThread().Subscribe(errorInfo => 
            {
                // No errors, stop showing error view.
                if (errorInfo == null)
                {
                    fragmentContainer.DismissError();
                    return;
                }

                errorTitleView.Text = errorInfo.ErrorTitle;
                errorMessageView.Text = errorInfo.ErrorDetails;

                fragmentContainer.ShowError();
            });

            return errorObserver;
        }

        public override void OnHiddenChanged(bool hidden)
		{
			base.OnHiddenChanged (hidden);
            
            // Visibility can change before OnCreateView has assigned the text views, so nothing is
            // touched until they exist.
            if (errorTitleView == null)
            {
                return;
            }

            if (hidden)
            {
                errorTitleView.Text = string.Empty;
                errorMessageView.Text = string.Empty;
            }
            else
            {
                swipeRefreshLayout.Refreshing = false;
            }
        }

        public override void OnResume ()
		{
			base.OnResume ();
            
            // Subscribed on resume and disposed on pause, so pulls are handled only in the
            // foreground; the spinner is cleared at once rather than after the refresh completes.
            refreshSubscription = Observable.FromEventPattern(
                eventHandler => swipeRefreshLayout.Refresh += eventHandler,
                eventHandler => swipeRefreshLayout.Refresh -= eventHandler)
                    .Subscribe(_ => 
                    {
                        collection?.RequestRefresh(CancellationToken.None);
                        swipeRefreshLayout.Refreshing = false;
                    });
		}

        public override void OnPause()
        {
            base.OnPause();
            Utilities.SafeDispose(ref refreshSubscription);
        }

        public override void OnDestroyView()
        {
            // The collection obtained from the container is disposed here, and the next view
            // fetches one again through GetSheetItemCollection in OnViewCreated.
            collectionChangedSubscription.Dispose();
            collection?.Dispose();
            base.OnDestroyView();
        }
	}
}
