/*
 * Exercises the drawer's menu on the device. SignedIn signs in the given user, whose password is
 * the user name plus "-pass", before the test's own steps, and "menu home" opens the drawer. Each
 * fact checks the device transcript and, where the server is involved, app.Server.Store under its
 * lock.
 */
using System.Linq;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.ViewModel;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	// The drawer's jobs (sign out, switch site, help, settings, feedback, customer support) on the device against the server stand-in.
	[Collection("app")]
	public class DrawerTests
	{
		static Transcript SignedIn(AppRun app, string user, params string[] then) => app.Device(new[] {
			"type sign_in_choose_server_fragment_server_name http://" + app.Address, "tap sign_in_choose_server_fragment_connect", "wait 1500",
			"type sign_in_local_auth_fragment_username " + user, "type show_hide_password_edit_text " + user + "-pass", "tap sign_in_local_auth_fragment_sign_in", "wait 2500",
		}.Concat(then).ToArray());

		const string ChooseServer = "sign_in_choose_server_fragment_server_name";

		[Fact]
		public void SignOutEndsTheServerSessionAndTheNextStartAsksForSignIn()
		{
			using var app = new AppRun();
			// After signing out, the app must be back at the server chooser.
			var run = SignedIn(app, "bob", "menu home", "tap app_menu_sign_out", "wait 2000", "screen");
			Assert.Contains(ChooseServer, run.Of("screen"));
			// Signing out must remove bob's session and every token on the server too, not only
			// the app's own state.
			lock (app.Server.Store)
			{
				Assert.DoesNotContain(app.Server.Store.Sessions.Values, s => s.User.Username == "bob");
				Assert.Empty(app.Server.Store.Tokens);
			}
			// A second device run on the same app starts it again; it must still ask for a server,
			// so nothing that would sign bob back in was kept.
			Assert.Contains(ChooseServer, app.Device("wait 1500", "screen").Of("screen"));
		}

		[Fact]
		public void ChoosingAnotherSiteInTheDrawerShowsThatSitesItems()
		{
			using var app = new AppRun();
			// carol is offered a site list after sign-in and picks its first entry; the drawer
			// then lists Default and Sales, and choosing Sales must switch the All tab to Sales
			// items.
			var run = SignedIn(app, "carol", "item android:list 0", "wait 2500", "menu home", "screen Drawer", "menu Sales", "wait 2500", "item sheet_navigator_tabs 2", "wait 2000", "screen");
			Assert.Contains("- \"Default\", - \"Sales\"", run.Of("screen Drawer"));
			Assert.Contains("navigation_drawer_header_site TextView \": Sales\"", run.Of("screen"));
			// The expected count is all views and workbooks whose site UrlName is "sales".
			lock (app.Server.Store)
				Assert.Contains("items:" + app.Server.Store.Views.Concat(app.Server.Store.Workbooks).Count(i => i.Site.UrlName == "sales"), run.Of("screen"));
		}

		[Fact]
		public void HelpAndFeedbackOpenTheBrowserAndSettingsShowsItsSwitches()
		{
			using var app = new AppRun();
			var run = SignedIn(app, "bob", "menu home", "tap app_menu_open_help", "menu home", "tap app_menu_send_feedback", "menu home", "tap app_menu_settings", "screen");
			// The expected address comes from the app's own factory, so this checks that the
			// browser opens with the app's main help link, not what that link is.
			Assert.Contains("outside: view android.intent.action.VIEW " + HelpSystemUriFactory.UriForHelpLink(HelpSystemUriFactory.HelpLink.MainHelp), run.Of("tap app_menu_open_help"));
			Assert.Contains("outside: view android.intent.action.VIEW https://docs.google.com/forms/", run.Of("tap app_menu_send_feedback"));
			Assert.Contains("activity: SettingsActivity", run.Of("screen"));
			Assert.Contains("settings_customer_support Switch [ ]", run.Of("screen"));
		}

		[Fact]
		public void WithCustomerSupportOnAShakeOffersTheSupportEmailWithTheLogAndOffNothing()
		{
			using var app = new AppRun();
			// Shake with the switch off, switch it on and dismiss the dialog with Got It, shake
			// again, then switch it off and shake once more, this time with no dialog to dismiss.
			var run = SignedIn(app, "bob", "shake", "screen Before", "menu home", "tap app_menu_settings", "check settings_customer_support", "back", "dialog Got It", "shake", "screen On",
				"menu home", "tap app_menu_settings", "check settings_customer_support", "back", "shake", "screen Off");
			Assert.DoesNotContain("outside:", run.Of("screen Before"));
			// With the switch on, a shake shares an email to the app's support recipient, with the
			// device log attached through the app's file provider.
			Assert.Contains("outside: share android.intent.action.SEND message/rfc822 {EMAIL=" + CustomerSupportHandler.GetCustomerSupportEmailRecipient(), run.Of("screen On"));
			Assert.Contains("STREAM=content://com.seldavex.mobile.fileprovider/DeviceLog_", run.Of("screen On"));
			Assert.DoesNotContain("outside:", run.Of("screen Off"));
		}
	}
}
