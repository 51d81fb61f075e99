using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.UI;
using Seldavex.Mobile.ViewModel;
using PopupMenu = Android.Support.V7.Widget.PopupMenu;

namespace Seldavex.Mobile
{
	/// <summary>
	/// The collection screen after sign-in: Favorites, Recents and All tabs over the sheet grid,
	/// with search, sort and filter from the toolbar and the app drawer.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class SheetNavigatorActivity : BaseActivity, ISheetNavigatorCallbacks, ISearchOverlayContainer, IErrorViewFragmentContainer
	{
		static readonly FieldIdentifier[] FilterFields = { FieldIdentifier.ProjectName, FieldIdentifier.OwnerName, FieldIdentifier.Tag, FieldIdentifier.Format };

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
			foreach (var title in new[] { Resource.String.favorites, Resource.String.recents, Resource.String.all })
				tabs.AddTab(tabs.NewTab().SetText(title));
			tabs.TabSelected += (sender, e) => new Action[] { viewModel.ShowFavorites, viewModel.ShowRecents, viewModel.ShowAll }[e.Tab.Position]();

			sheetNavigatorFragment = new SheetNavigatorFragment();
			errorViewFragment = new ErrorViewFragment();
			SupportFragmentManager.BeginTransaction()
				.Add(Resource.Id.sheet_navigator_activity_main_content, sheetNavigatorFragment, null)
				.Add(Resource.Id.sheet_navigator_activity_main_content, errorViewFragment, null)
				.Hide(errorViewFragment)
				.CommitAllowingStateLoss();

			// A link being opened at start holds the collection back until its handling ends.
			MessageManager.Singleton.GetObservable<DeepLinkingErrorComplete>().Take(1)
				.ObserveOnMainThread().Subscribe(_ => viewModel.ShowCollection());
			if (!LoadUriController.IsDeepLinkingInProgress)
				viewModel.ShowCollection();
		}

		void LoadViewModels()
		{
			var extras = Intent.Extras;
			var key = extras?.GetString(IntentParams.ViewModelStoreKey);
			var sessionKey = extras?.GetString(IntentParams.SessionViewModelStoreKey);
			if (key == null || sessionKey == null || !ViewModelStore.ContainsKey<Func<ISheetNavigatorViewModel>>(key)
				|| !ViewModelStore.ContainsKey<Func<ISessionViewModel>>(sessionKey))
			{
				this.ResetApp();
				viewModel = NoOpSheetNavigatorViewModel.Instance;
				sessionViewModel = NoOpSessionViewModel.Instance;
				return;
			}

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
				case Resource.Id.action_sort:
					ShowSortOptions();
					return true;
				case Resource.Id.action_filter:
					ShowFilterFields();
					return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		void OpenSearch()
		{
			if (searchBar != null)
				return;
			// Initialized before it is attached, since attaching shows the overlay.
			searchBar = (SearchBar)LayoutInflater.From(this).Inflate(Resource.Layout.search_bar, AppBar, false);
			searchBar.Initialize(viewModel.GetSearchBarViewModel(), ShowSearchOverlay, HideSearchOverlay, int.MaxValue);
			AppBar.AddView(searchBar);
		}

		void ShowSearchOverlay()
		{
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
			searchOverlayFragment = null;
		}

		public void DismissSearch()
		{
			// Detaching the search bar clears the search and hides the overlay.
			AppBar.RemoveView(searchBar);
			searchBar = null;
		}

		void ShowSortOptions()
		{
			var sortOptions = viewModel.GetSearchBarViewModel().CreateSortOptionsViewModel();
			sortOptions.SortChanged.Subscribe(sortField => viewModel.GetSearchBarViewModel().SortField = sortField);
			var fields = sortOptions.AllSortableFields;
			var directions = new[] { SortDirection.Ascending, SortDirection.Descending };
			ShowPopup(
				fields.Select(SortField.GetDisplayName).Concat(new[] { Strings.SortDirectionAscendingTitle, Strings.SortDirectionDescendingTitle }),
				index =>
				{
					if (index < fields.Count)
						sortOptions.SetSortField(fields[index]);
					else
						sortOptions.SetSortDirection(directions[index - fields.Count]);
				});
		}

		void ShowFilterFields()
		{
			var searchBarViewModel = viewModel.GetSearchBarViewModel();
			var filterFields = new FilterFieldsViewModel(FilterFields, searchBarViewModel.Filters, searchBarViewModel.RemoveFilter);
			// A field that has a filter shows its value; choosing it removes the filter.
			ShowPopup(
				filterFields.FilterFields.Select((field, i) => filterFields.GetFieldLabel(i)
					+ (filterFields.GetFilterForField(i) is FieldValueFilter filter ? ": " + filter.FieldValue.Label : "")),
				index =>
				{
					if (!(filterFields.GetFilterForField(index) is FieldValueFilter filter && filterFields.DeleteFilter(filter)))
						ShowFieldValues(searchBarViewModel.CreateFilterFieldValuesVieModel(filterFields.FilterFields[index]));
				});
		}

		void ShowFieldValues(FilterFieldValuesViewModel fieldValues)
		{
			var values = fieldValues.FieldValuesCollectionViewModel;
			fieldValues.FieldSelected.Take(1).Subscribe(viewModel.GetSearchBarViewModel().AddFilter);
			Action show = () => ShowPopup(
				Enumerable.Range(0, values.Count).Select(values.GetItem).Select(value => value.Label + (value.Count != null ? " (" + value.Count + ")" : "")),
				values.SelectItem);
			if (values.Count > 0 || !values.HasMorePages)
			{
				show();
				return;
			}
			values.PageAdded.Take(1).ObserveOnMainThread().Subscribe(_ => show());
			values.FetchNextPage();
		}

		void ShowPopup(System.Collections.Generic.IEnumerable<string> items, Action<int> selected)
		{
			var popup = new PopupMenu(this, Toolbar);
			var index = 0;
			foreach (var item in items)
				popup.Menu.Add(0, index++, 0, item);
			popup.MenuItemClick += (sender, e) => selected(e.Item.ItemId);
			popup.Show();
		}

		#region ISheetNavigatorCallbacks
		public bool IsGallery => viewModel.GalleryDataLoaded;

		public SheetItemCollection GetSheetItemCollection() => viewModel.CreateSheetItemCollection();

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
