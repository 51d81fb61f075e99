/*
 * Checks the collection tabs, search and favoriting on the device as ann. SignedIn puts the server
 * address and sign-in steps in front of each test's own steps so they run as one device
 * transcript. Names pulls the sheet names out of a screen dump in order, and the expected lists
 * are computed from app.Server.Store while holding its lock, the same lock the server answers
 * under.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	// The collection screen after sign-in, driven on the device against the server stand-in as user ann.
	[Collection("app")]
	public class CollectionTests
	{
		/// <summary>
		/// The waits give the connect and sign-in requests time to finish before the next step
		/// types into the next screen.
		/// </summary>
		static Transcript SignedIn(AppRun app, params string[] then) => app.Device(new[] {
			"type sign_in_choose_server_fragment_server_name http://" + app.Address, "tap sign_in_choose_server_fragment_connect", "wait 3000",
			"type sign_in_local_auth_fragment_username ann", "type show_hide_password_edit_text ann-pass", "tap sign_in_local_auth_fragment_sign_in", "wait 3000",
		}.Concat(then).ToArray());

		// The item names a screen shows, in order.
		static string[] Names(string screen) =>
			Regex.Matches(screen, "sheet_navigator_item_sheet_name TextView \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

		/// <summary>
		/// Favorites are expected in current-culture, case-insensitive name order; an ordinal sort
		/// could place names with different case elsewhere.
		/// </summary>
		static string[] Sorted(params string[] names) => names.OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase).ToArray();

		[Fact]
		public void TabsListTheServersSetsPageOnScrollAndRefreshAsksAgain()
		{
			using var app = new AppRun();
			// The first tab shown is Favorites, tab 1 is Recents and tab 2 is All; the All tab is
			// dumped once before and once after scrolling, so a second page has to load in
			// between.
			var run = SignedIn(app, "screen Favorites", "item sheet_navigator_tabs 1", "wait 2000", "refresh sheet_navigator_activity_main_content", "wait 2000", "screen Recents",
				"item sheet_navigator_tabs 2", "wait 2000", "screen", "scroll sheet_navigator_activity_main_content", "wait 2000", "screen All");

			var store = app.Server.Store;
			lock (store)
			{
				var ann = store.UserNamed("ann");
				Assert.Equal(Sorted(store.Favorites.Where(m => m.User == ann).Select(m => m.Item.Name).ToArray()), Names(run.Of("screen Favorites")));
				// Recents are expected newest first, by the time the store recorded for each.
				Assert.Equal(store.Recents.Where(m => m.User == ann).OrderByDescending(m => m.At).Select(m => m.Item.Name), Names(run.Of("screen Recents")));
				// The default site has an empty UrlName, and the All tab should hold its views and
				// workbooks together.
				var all = store.Views.Concat(store.Workbooks).Count(i => i.Site.UrlName == "");
				Assert.Contains("items:" + all, run.Of("screen All"));
			}
			// Before the scroll only the first page is listed, 101 rows.
			Assert.Contains("RecyclerView items:101", run.Of("screen"));
			Assert.DoesNotContain("Couldn't load more items", run.Text);
			Assert.Matches("sheet_navigator_item_thumbnail ImageView image:file:", run.Of("screen Favorites"));
			// The refresh must send a second getDetailedRecents request rather than reuse what the
			// app already holds.
			lock (store)
				Assert.Equal(2, app.Server.Calls.Count(c => c.StartsWith("getDetailedRecents")));
		}

		[Fact]
		public void SearchNarrowsTheListAndANoMatchShowsTheEmptyState()
		{
			using var app = new AppRun();
			var run = SignedIn(app, "item sheet_navigator_tabs 2", "wait 2000", "screen Menu", "menu action_search", "type search_bar_text Region 0", "wait 2000", "screen",
				"type search_bar_text zzzz", "wait 2000", "screen Nothing");

			Assert.Contains("menu: action_search \"Search\"", run.Of("screen Menu"));
			// "Region 0" matches Region 01 to Region 09, and the list must show exactly those
			// nine, in that order.
			Assert.Equal(Enumerable.Range(1, 9).Select(i => "Region 0" + i), Names(run.Of("screen")));
			Assert.Contains("No Results Found", run.Of("screen Nothing"));
		}

		[Fact]
		public void StarMarksTheFavoriteOnTheServerAndInFavorites()
		{
			using var app = new AppRun();
			var run = SignedIn(app, "item sheet_navigator_tabs 2", "wait 2000", "check sheet_navigator_item_favoriteStatusView", "wait 2000",
				"item sheet_navigator_tabs 0", "wait 2000", "screen");

			var store = app.Server.Store;
			lock (store)
			{
				// The star was checked on the All tab's first row, which is the default site's
				// item that sorts first by name.
				var first = store.Views.Concat(store.Workbooks).Where(i => i.Site.UrlName == "").OrderBy(i => i.Name, StringComparer.CurrentCultureIgnoreCase).First();
				Assert.Contains(store.Favorites, m => m.User.Username == "ann" && m.Item == first);
				Assert.Contains(first.Name, Names(run.Of("screen")));
			}
		}
	}
}
