/*
 * Hosts the signed-in collection screen, driven by view models handed over through ViewModelStore.
 * Three toolbar tabs, a sheet grid fragment and an error fragment share one container, and the
 * screen switches between the two fragments by showing and hiding them. The toolbar search action
 * adds a search bar whose callbacks add and remove a search overlay fragment in the same
 * container. The fragments reach the view model through the callback interfaces at the bottom,
 * which only forward to it. If the store keys are missing, the app is reset and no-op view models
 * stand in.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.UI;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
	/// <summary>
	/// The collection screen after sign-in: Favorites, Recents and All tabs over the sheet grid,
	/// with search from the toolbar and the app drawer.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class SheetNavigatorActivity : BaseActivity, ISheetNavigatorCallbacks, ISearchOverlayContainer, IErrorViewFragmentContainer
	{
		/// <summary>
		/// Set before base.OnCreate; a no-op instance when the store had nothing for this screen.
		/// </summary>
		ISheetNavigatorViewModel viewModel;
		SheetNavigatorFragment sheetNavigatorFragment;
		ErrorViewFragment errorViewFragment;
		SearchOverlayFragment searchOverlayFragment;
		SearchBar searchBar;

		protected override int LayoutResource => Resource.Layout.sheet_navigator_activity;
		protected override int MenuResource => Resource.Menu.sheet_navigator_menu;
		protected override bool AppDrawerEnabled => true;
		protected override bool ToolbarEnabled => true;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// The drawer reads the session view model in base.OnCreate, so both are loaded first.
			LoadViewModels();
			base.OnCreate(savedInstanceState);

			var tabs = (TabLayout)AddViewToToolbar(Resource.Layout.sheet_navigator_tabs);
			// The tab order must match the action array in the handler below, which is indexed by
			// tab position 0, 1 and 2.
			foreach (var title in new[] { Resource.String.favorites, Resource.String.recents, Resource.String.all })
				tabs.AddTab(tabs.NewTab().SetText(title));
			// Attached after the tabs exist, so selections made while adding them do not call the
			// view model.
			tabs.TabSelected += (sender, e) => new Action[] { viewModel.ShowFavorites, viewModel.ShowRecents, viewModel.ShowAll }[e.Tab.Position]();

			sheetNavigatorFragment = new SheetNavigatorFragment();
			errorViewFragment = new ErrorViewFragment();
			// The error view starts hidden; ShowError and DismissError only swap which of the two
			// fragments is visible.
			SupportFragmentManager.BeginTransaction()
				.Add(Resource.Id.sheet_navigator_activity_main_content, sheetNavigatorFragment, null)
				.Add(Resource.Id.sheet_navigator_activity_main_content, errorViewFragment, null)
				.Hide(errorViewFragment)
				.CommitAllowingStateLoss();

			// A link being opened at start holds the collection back until its handling ends.
			MessageManager.Singleton.GetObservable<DeepLinkingErrorComplete>().Take(1)
				.ObserveOnMainThread().Subscribe(_ => viewModel.ShowCollection());
			// Take(1) makes the message show the collection at most once; without a link in
			// progress the collection is shown right away instead.
			if (!LoadUriController.IsDeepLinkingInProgress)
				viewModel.ShowCollection();
		}

		void LoadViewModels()
		{
			var extras = Intent.Extras;
			var key = extras?.GetString(IntentParams.ViewModelStoreKey);
			var sessionKey = extras?.GetString(IntentParams.SessionViewModelStoreKey);
			// Both keys must be present and both stored factories found, otherwise the screen
			// cannot be built.
			if (key == null || sessionKey == null || !ViewModelStore.ContainsKey<Func<ISheetNavigatorViewModel>>(key)
				|| !ViewModelStore.ContainsKey<Func<ISessionViewModel>>(sessionKey))
			{
				// After the reset, the no-op view models let the rest of OnCreate and
				// base.OnCreate use both fields as usual.
				this.ResetApp();
				viewModel = NoOpSheetNavigatorViewModel.Instance;
				sessionViewModel = NoOpSessionViewModel.Instance;
				return;
			}

			// Each store entry is a factory, called here to obtain the view model.
			viewModel = ViewModelStore.Load<Func<ISheetNavigatorViewModel>>(key)();
			sessionViewModel = ViewModelStore.Load<Func<ISessionViewModel>>(sessionKey)();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_search:
					OpenSearch();
					return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		void OpenSearch()
		{
			// Only one search bar exists at a time; DismissSearch clears it again.
			if (searchBar != null)
				return;
			// Initialized before it is attached, since attaching shows the overlay.
			searchBar = (SearchBar)LayoutInflater.From(this).Inflate(Resource.Layout.search_bar, AppBar, false);
			searchBar.Initialize(viewModel.GetSearchBarViewModel(), ShowSearchOverlay, HideSearchOverlay, int.MaxValue);
			AppBar.AddView(searchBar);
		}

		void ShowSearchOverlay()
		{
			// Repeated show calls add the overlay only once.
			if (searchOverlayFragment != null)
				return;
			searchOverlayFragment = new SearchOverlayFragment();
			SupportFragmentManager.BeginTransaction()
				.Add(Resource.Id.sheet_navigator_activity_main_content, searchOverlayFragment, null)
				.CommitAllowingStateLoss();
		}

		void HideSearchOverlay()
		{
			if (searchOverlayFragment == null)
				return;
			SupportFragmentManager.BeginTransaction().Remove(searchOverlayFragment).CommitAllowingStateLoss();
			// Cleared so the next ShowSearchOverlay adds a new fragment.
			searchOverlayFragment = null;
		}

		public void DismissSearch()
		{
			// Detaching the search bar clears the search and hides the overlay.
			AppBar.RemoveView(searchBar);
			// Cleared so the search action can open a new bar.
			searchBar = null;
		}

		#region ISheetNavigatorCallbacks
		public bool IsGallery => viewModel.GalleryDataLoaded;

		public SheetItemCollection GetSheetItemCollection() => viewModel.CreateSheetItemCollection();

		/// <summary>
		/// Passes this activity wrapped in an ActivityTransitionContext along with the index and
		/// the item.
		/// </summary>
		public void SheetItemSelected(int selectedIndex, ISheetItem sheetItem) => viewModel.ItemSelected(selectedIndex, sheetItem, new ActivityTransitionContext(this));

		public void RequestRefresh(CancellationToken token) => viewModel.RequestRefresh(token);
		#endregion

		#region IErrorViewFragmentContainer
		public bool IsCollectionFiltered() => viewModel.ItemsAreFiltered;

		public SheetItemSet GetCurrentCollectionType() => viewModel.GetCurrentCollectionTypeFunction();

		public void ShowError() => SupportFragmentManager.BeginTransaction().Hide(sheetNavigatorFragment).Show(errorViewFragment).CommitAllowingStateLoss();

		public void DismissError() => SupportFragmentManager.BeginTransaction().Hide(errorViewFragment).Show(sheetNavigatorFragment).CommitAllowingStateLoss();
		#endregion
	}
}
