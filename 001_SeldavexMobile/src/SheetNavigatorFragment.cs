/*
 * Fragment hosting the sheet list: a RecyclerView inside a SwipeRefreshLayout built in code, fed
 * by a SheetItemCollection taken from the host activity, which must implement
 * ISheetNavigatorCallbacks. OnCreateView builds the views and adapter. It then gathers the
 * selection, refresh and error-banner subscriptions into one CompositeDisposable held by a
 * SerialDisposable. OnDestroyView detaches and disposes the adapter and clears that disposable. A
 * pull-to-refresh asks the host to refresh. The spinner stops when the collection's RefreshState
 * yields a completion or an error.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Content.Res;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Support.Design.Widget;
using RecyclerView = Android.Support.V7.Widget.RecyclerView;
using View = Android.Views.View;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.ViewModel;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile
{
	public class SheetNavigatorFragment : BaseFragment
	{
		readonly SerialDisposable subscription = new SerialDisposable();

		RecyclerView recyclerView;
		GridLayoutManager layoutManager;
		SheetNavigatorRecyclerViewAdapter adapter;
		SwipeRefreshLayout swipeRefreshLayout;
		ISheetNavigatorCallbacks sheetNavigatorCallback;
		SheetItemCollection collection;

		/// <summary>
		/// Both OnAttach overloads route here. A host without the callback interface fails at
		/// attach, so later code can use the callback without null checks.
		/// </summary>
		void OnAttachHelper(Context context)
		{
			sheetNavigatorCallback = context as ISheetNavigatorCallbacks;
			if (sheetNavigatorCallback == null)
				throw new ArgumentException("context");
		}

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

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The collection must be fetched before InitRecyclerView, because the adapter's
			// constructor takes it.
			collection = sheetNavigatorCallback.GetSheetItemCollection();
			InitRecyclerView(Context);

			// This subscription is kept in the disposable together with the others.
			var itemSelectedSubscription = collection.ItemSelected
				.Subscribe(HandleSheetSelected);

			// Keeps this fragment instance across configuration changes while its view is rebuilt.
			RetainInstance = true;
			// Assigning a new value disposes any earlier group of subscriptions.
			subscription.Disposable = new CompositeDisposable { itemSelectedSubscription, InitRefreshSubscriptions(), ConfigureFavoriteStatusError(), ConfigureNextPageFetchError() };

			// The refresh layout is the root view, and the list sits inside it.
			return swipeRefreshLayout;
		}

		public override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			Analytics.Instance.Track(Marker.RotateSheetNavigator, "Position", newConfig.Orientation.ToString());
		}

		IDisposable InitRefreshSubscriptions()
		{
			// FromEventPattern adds the Refresh handler on subscribe and removes it on dispose.
			var swipeRefreshStartedSubscription = Observable.FromEventPattern(
				handlerToAdd => swipeRefreshLayout.Refresh += handlerToAdd,
				handlerToRemove => swipeRefreshLayout.Refresh -= handlerToRemove)
				.Subscribe(_ => HandleRefreshStarted());

			// Only a completion or an error stops the spinner, and OnNext values are ignored; it
			// observes on the main thread because it touches views.
			var refreshCompletedSubscription = collection.RefreshState.ObserveOnMainThread()
				.Subscribe(notification =>
				{
					if (notification.Kind != NotificationKind.OnNext)
					{
						SetRefreshingUI(false);
					}
				});

			return new CompositeDisposable { swipeRefreshStartedSubscription, refreshCompletedSubscription };
		}

		void SetRefreshingUI(bool isRefreshing)
		{
			// The guard skips redundant updates, and the content description follows the
			// refreshing state.
			if (swipeRefreshLayout.Refreshing != isRefreshing)
			{
				swipeRefreshLayout.Refreshing = isRefreshing;
				swipeRefreshLayout.ContentDescription = isRefreshing ? "swipeRefreshLayoutRefreshing" : "swipeRefreshLayout";
			}
		}

		public override void OnHiddenChanged(bool hidden)
		{
			base.OnHiddenChanged(hidden);

			if (hidden)
			{
				// Hide the refresh UI when hiding the fragment.
				SetRefreshingUI(false);
			}
		}

		IDisposable ConfigureFavoriteStatusError()
		{
			// Keeps only loads that carry an exception, maps each one to a message and shows a
			// banner with duration argument 6500 on the main thread.
			return collection.ItemFavoriteStatusLoaded.Select(status => status.Exception).Where(exception =>
				exception != null).Select(exception => FavoriteStatusBannerMapper.MapToBannerMessage(exception))
				.Select(message => BannerManager.CreateBanner(message, 6500))
				.ObserveOnMainThread().Subscribe(banner => banner.Show());
		}

		IDisposable ConfigureNextPageFetchError()
		{
			// Cancellations are skipped. A banner appears only when some items are already loaded,
			// so a failed first page shows nothing here.
			return collection.PageFetchError.Where(exception => !(exception is System.Threading.Tasks.TaskCanceledException) && collection.Count > 0).ObserveOnMainThread()
				.Subscribe(exception => BannerManager.CreateBanner(Strings.ErrorRetrievingNextPageMessage, 6500).Show());
		}

		void InitRecyclerView(Context context)
		{
			recyclerView = new RecyclerView(context);
			recyclerView.LayoutParameters = new RecyclerView.LayoutParams(RecyclerView.LayoutParams.MatchParent, RecyclerView.LayoutParams.MatchParent);
			recyclerView.ContentDescription = "viewCollectionViewSheetNavigatorId";

			swipeRefreshLayout = new SwipeRefreshLayout(context);
			swipeRefreshLayout.AddView(recyclerView);

			// The adapter is created before the layout manager because the span-size lookup needs
			// it.
			InitRecyclerViewAdapter();
			InitRecyclerViewAnimator();
			InitRecyclerViewLayoutManager(context);

			recyclerView.SetLayoutManager(layoutManager);
			recyclerView.SetAdapter(adapter);
			recyclerView.AddItemDecoration(new SheetNavigatorItemDividerDecorator(context));
		}

		/// <summary>
		/// Passes CancellationToken.None, so this fragment never cancels a refresh it starts.
		/// </summary>
		void HandleRefreshStarted() => sheetNavigatorCallback.RequestRefresh(System.Threading.CancellationToken.None);

		void InitRecyclerViewLayoutManager(Context context)
		{
			// The span count comes from resources, so the column count can differ between
			// configurations.
			var spanCount = Activity.Resources.GetInteger(Resource.Integer.grid_cell_columns);
			layoutManager = new SheetNavigatorGridLayoutManager(context, spanCount);
			layoutManager.SetSpanSizeLookup(new SheetNavigatorSpanSizeLookup(adapter, context));
		}

		void InitRecyclerViewAnimator()
		{
			RecyclerView.ItemAnimator CustomItemAnimator = new CustomItemAnimator();
			recyclerView.SetItemAnimator(CustomItemAnimator);
		}

		/// <summary>
		/// Returning true lets the animator rebind the same holder on a change, so payload updates
		/// (image, favourite) apply in place instead of swapping in a new holder.
		/// </summary>
		sealed class CustomItemAnimator : DefaultItemAnimator
		{
			public override bool CanReuseUpdatedViewHolder(RecyclerView.ViewHolder viewHolder)
			{
				return true;
			}
		}

		void InitRecyclerViewAdapter()
		{
			adapter = new SheetNavigatorRecyclerViewAdapter(collection, sheetNavigatorCallback.IsGallery);
		}

		void HandleSheetSelected(ItemSelectedEventArgs<ISheetItem> eventArgs)
		{
			sheetNavigatorCallback.SheetItemSelected(eventArgs.SelectedIndex, eventArgs.SelectedItem);
		}

		public override void OnDestroyView()
		{
			// Detaches the adapter before disposing it, and disposing it also disposes the
			// collection; the subscriptions are cleared afterwards.
			recyclerView.SetAdapter(null);
			Utilities.SafeDispose(ref adapter);
			subscription.Disposable = null;
			base.OnDestroyView();
		}
	}
}
