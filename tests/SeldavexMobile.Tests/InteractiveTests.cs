/*
 * Drives the app on the device with scripted commands to check the sheet preview, the interactive
 * web view, and the changes these make on the server. Open signs in over plain http, opens an item
 * of the sheet navigator list, then runs the test's own steps. Interactive adds the tap that
 * leaves the preview for the interactive view, so its steps go inside Open's. Live is used when
 * the server's state must change in the middle of a run: it feeds commands one by one and pauses
 * at numbered wait markers echoed in the device output. Reads of the server's store take a lock on
 * it, and Live holds the same lock while it applies a change.
 */
using System;
using System.Linq;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	// Preview and the interactive view, driven on the device against the server stand-in as user ann; her Favorites
	// list is Budget 2026 (a workbook), Overview, Product, Region 01.
	[Collection("app")]
	public class InteractiveTests
	{
		/// <summary>
		/// Every run starts with a full sign-in, with a fixed wait after each page, before it opens
		/// the item at the given index. In the tests below, index 0 opens the workbook and index 1
		/// opens Overview.
		/// </summary>
		static Transcript Open(AppRun app, int item, params string[] then) => app.Device(new[] {
			"type sign_in_choose_server_fragment_server_name http://" + app.Address, "tap sign_in_choose_server_fragment_connect", "wait 3000",
			"type sign_in_local_auth_fragment_username ann", "type show_hide_password_edit_text ann-pass", "tap sign_in_local_auth_fragment_sign_in", "wait 3000",
			"item viewCollectionViewSheetNavigatorId " + item, "wait 2000",
		}.Concat(then).ToArray());

		// Signs in and runs the steps on the running device: a command, or a change of the server's state made once the device got there.
		internal static string Live(AppRun app, params object[] steps)
		{
			// StartDevice is given this builder. Until polls it every 100 ms for up to 600 rounds,
			// about a minute, and returns the text it has by then, whether or not the marker
			// arrived.
			var output = new System.Text.StringBuilder();
			using var device = app.StartDevice(output);
			string Until(string marker)
			{
				for (int i = 0; i < 600 && !output.ToString().Contains(marker); i++) System.Threading.Thread.Sleep(100);
				lock (output) return output.ToString();
			}
			// Numbers each state change, so each change waits for its own echo ("wait 1", "wait 2"
			// and so on) and not for an earlier one.
			var mark = 0;
			foreach (var step in new object[] { "type sign_in_choose_server_fragment_server_name http://" + app.Address, "tap sign_in_choose_server_fragment_connect", "wait 3000",
				"type sign_in_local_auth_fragment_username ann", "type show_hide_password_edit_text ann-pass", "tap sign_in_local_auth_fragment_sign_in", "wait 3000" }.Concat(steps).Append("quit"))
				if (step is Action change)
				{
					// Sends a wait command with the mark as its argument, which is tiny next to
					// the real waits. Its echo shows that the device has read every earlier
					// command, and only then is the change applied.
					device.StandardInput.WriteLine("wait " + ++mark);
					// The newline in the marker stops "wait 1" from matching the echo of "wait 10"
					// or "wait 1500".
					Until("> wait " + mark + "\n");
					// The change runs under the store's lock, so a test read, which also locks the
					// store, never sees it half done.
					lock (app.Server.Store)
						change();
				}
				else
					device.StandardInput.WriteLine(step);
			// quit is always the last step, so waiting for its echo returns the whole transcript.
			// The process then has up to 30 seconds to exit before the device is disposed.
			var text = Until("> quit");
			device.WaitForExit(30000);
			return text;
		}

		/// <summary>
		/// Taps the sheet image to leave the preview for the interactive view, then waits for the
		/// web page to load.
		/// </summary>
		static string[] Interactive(params string[] then) => new[] { "tap preview_image_fragment_image_view", "wait 2500" }.Concat(then).ToArray();

		[Fact]
		public void PreviewShowsSheetImagesSwipesPicksWorkbookSheetsAndOpensTheView()
		{
			using var app = new AppRun();
			// The pager moves to page 2, back to page 0, and the sheets menu is opened there. Page
			// 1 is then chosen again, so the view that opens is Overview.
			var run = Open(app, 1, "screen", "page preview_view_pager 2", "wait 1500", "screen Swiped", "page preview_view_pager 0", "wait 1500",
				"menu action_sheets", "screen Sheets", "back", "page preview_view_pager 1", "wait 1000", "tap preview_image_fragment_image_view", "wait 2500", "screen Open");

			// [^>]* means the image must follow the title before any '>' appears in the output.
			Assert.Matches("preview_image_fragment_title TextView \"Overview\"[^>]*preview_image_fragment_image_view PhotoView image:file:.*sheetimages/sheet1001.png", run.Of("screen"));
			Assert.Contains("preview_image_fragment_title TextView \"Product\"", run.Of("screen Swiped"));
			Assert.Contains("\"Cost Center 01\"", run.Of("screen Sheets"));
			Assert.Contains("activity: InteractiveActivity", run.Of("screen Open"));
			Assert.Contains("WebView url:http://" + app.Address + "/views/Superstore/Overview?", run.Of("screen Open"));
		}

		[Fact]
		public void InteractiveViewMarksRecentReloadsRunsMenuScriptsSwitchesSheetAndGoesBack()
		{
			using var app = new AppRun();
			// The sheets menu picks index 2 of the sheet selector, so the view moves from Cost
			// Center 01 to Cost Center 03. Three backs then lead to the navigator.
			var run = Open(app, 0, Interactive("screen", "menu action_refresh", "wait 1500", "screen Reloaded",
				"menu action_custom_overflow_menu", "tap action_refresh_data", "wait 500", "screen Script",
				"menu action_sheets", "item viewCollectionViewSheetSelectorId 2", "wait 2000", "screen Switched", "back", "back", "back", "wait 500", "screen Back"));

			Assert.Contains("WebView url:http://" + app.Address + "/views/Budget2026/CostCenter01?", run.Of("screen"));
			Assert.Contains("recent script:   function callObjC", run.Of("screen Reloaded"));
			Assert.Contains("recent script: sendCommandFromMobileAppToInternalApi('api.RefreshDataCommand');", run.Of("screen Script"));
			Assert.Contains("WebView url:http://" + app.Address + "/views/Budget2026/CostCenter03?", run.Of("screen Switched"));
			Assert.Contains("activity: SheetNavigatorActivity", run.Of("screen Back"));
			var store = app.Server.Store;
			// After the switch to Cost Center 03, the newest recent for the user is still Cost
			// Center 01. A sheet switch inside the view therefore adds no recent.
			lock (store)
				Assert.Equal("Cost Center 01", store.Recents.Where(m => m.User.Username == "ann").OrderByDescending(m => m.At).First().Item.Name);
		}

		[Fact]
		public void PageAskingForSignInReauthenticatesAndLoadsTheViewAgain()
		{
			using var app = new AppRun();
			// The session clearing is an Action, so Live runs it only after the view has loaded.
			// The refresh that follows finds no session, yet the view must load again under a new
			// session for the same user.
			var text = Live(app, "item viewCollectionViewSheetNavigatorId 1", "wait 2000", "tap preview_image_fragment_image_view", "wait 2500",
				(Action)(() => app.Server.Store.Sessions.Clear()), "menu action_refresh", "wait 3000", "screen Again");

			Assert.Contains("WebView url:http://" + app.Address + "/views/Superstore/Overview?", new Transcript(text).Of("screen Again"));
			Assert.Contains("recent script:   function callObjC", new Transcript(text).Of("screen Again"));
			lock (app.Server.Store)
				Assert.Contains(app.Server.Store.Sessions.Values, s => s.User.Username == "ann");
		}

		// Also: Edit stays out of the menu on a phone even with authoring switched on in the settings (it needs a tablet too).
		[Fact]
		public void FavoriteItemOfTheViewMenuTogglesTheFavoriteOnTheServer()
		{
			using var app = new AppRun();
			// The preferences file is written before the device starts, so authoring is on from
			// the first launch. The directory does not exist yet in a new data dir, so it is
			// created first.
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(app.DataDir, "shared_prefs"));
			System.IO.File.WriteAllText(System.IO.Path.Combine(app.DataDir, "shared_prefs", "com.seldavex.mobile_preferences.json"), "{\"uiAuthoring\":true}");
			// Overview is already a favorite, so the menu first offers removal. After the tap, the
			// same menu offers adding it back.
			var run = Open(app, 1, Interactive("menu action_custom_overflow_menu", "screen", "tap action_favorite", "wait 1500", "menu action_custom_overflow_menu", "screen Toggled"));

			Assert.Contains("\"Remove from Favorites\"", run.Of("screen"));
			Assert.DoesNotContain("\"Edit\"", run.Of("screen"));
			Assert.Contains("\"Add to Favorites\"", run.Of("screen Toggled"));
			var store = app.Server.Store;
			lock (store)
				Assert.DoesNotContain(store.Favorites, m => m.User.Username == "ann" && m.Item.Path == "Superstore/Overview");
		}

		[Fact]
		public void EditOnATabletWithAuthoringOnOpensTheAuthoringPageAndBackLeavesIt()
		{
			using var app = new AppRun { Tablet = true };
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(app.DataDir, "shared_prefs"));
			System.IO.File.WriteAllText(System.IO.Path.Combine(app.DataDir, "shared_prefs", "com.seldavex.mobile_preferences.json"), "{\"uiAuthoring\":true}");
			// The Edit action is gone while the authoring page is shown. It returns once back
			// leads to the view again.
			var run = Open(app, 1, Interactive("menu action_custom_overflow_menu", "tap action_edit", "wait 1500", "screen", "back", "wait 1500", "screen Left"));

			Assert.Contains("WebView url:http://" + app.Address + "/authoring/Superstore/Overview?", run.Of("screen"));
			Assert.DoesNotContain("action_edit", run.Of("screen"));
			Assert.Contains("WebView url:http://" + app.Address + "/views/Superstore/Overview?", run.Of("screen Left"));
			Assert.Contains("action_edit \"Edit\"", run.Of("screen Left"));
		}

		[Fact]
		public void ViewDataLinkOpensTheDataViewAndItsExportGoesToTheDownloadManagerWithTheSessionCookie()
		{
			using var app = new AppRun();
			// window.open loads the data page inside the view. The relative csv link set as
			// location.href then resolves against that data page.
			var run = Open(app, 1, Interactive("js window.open('http://" + app.Address + "/views/Superstore/Overview/data?maxrows=200')", "wait 1500", "screen",
				"js location.href = 'data.csv?download=true'", "wait 500"));

			Assert.Contains("WebView url:http://" + app.Address + "/views/Superstore/Overview/data?maxrows=200 title:\"Overview data\"", run.Of("screen"));
			// This is checked against the whole text, not a screen. \w+ only requires that the
			// session cookie has a non-empty value.
			Assert.Matches("download: http://" + app.Address + "/views/Superstore/Overview/data.csv\\?download=true \\(headers: Cookie: workgroup_session_id=\\w+", run.Text);
		}
	}
}
