/*
 * Drives the sign-in pages on the device against the test server: typed addresses, server checks,
 * password sign-in, choosing a site, and what lasts between launches. Several tests start the
 * device twice on one AppRun. The second launch sees the data dir the first left behind, which is
 * how recents, saved accounts and saved sessions are checked.
 */
using System.IO;
using System.Linq;
using Seldavex.Mobile.Resources;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	[Collection("app")]
	public class SignInTests
	{
		/// <summary>
		/// The address is typed exactly as given, so the caller decides whether it has a scheme.
		/// </summary>
		static string[] Connect(string address) => new[] { "type sign_in_choose_server_fragment_server_name " + address, "tap sign_in_choose_server_fragment_connect", "wait 1500" };
		static string[] SignIn(string user, string password) => new[] { "type sign_in_local_auth_fragment_username " + user, "type show_hide_password_edit_text " + password, "tap sign_in_local_auth_fragment_sign_in", "wait 2000" };
		/// <summary>
		/// A recents list entry, which shows only the host.
		/// </summary>
		const string Recent = "sign_in_choose_server_list_item TextView \"127.0.0.1\"";

		[Fact]
		public void TypedAddressFallsBackToHttpAndIsKeptInRecentsUntilCleared()
		{
			using var app = new AppRun();
			// The address is typed without a scheme, and the sign-in page for the host still
			// appears.
			var typed = app.Device(Connect(app.Address).Append("screen").ToArray());
			Assert.Contains("Sign in to 127.0.0.1", typed.Of("screen"));

			var restart = app.Device("screen", "item sign_in_choose_server_fragment_recents_list 0", "wait 1500", "screen", "back", "wait 500", "tap sign_in_choose_server_fragment_clear_text_view", "screen");
			// Splits the output at each screen echo and keeps each screen's text up to the next
			// command echo. This gives the three screens of the second launch in order.
			var screens = restart.Text.Split("> screen\n").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
			Assert.Contains(Recent, screens[0]);
			Assert.Contains("Sign in to 127.0.0.1", screens[1]);
			Assert.DoesNotContain(Recent, screens[2]);
		}

		[Fact]
		public void EmptyMalformedAndTooOldServersGetTheirChecks()
		{
			using var app = new AppRun();
			lock (app.Server.Store)
				app.Server.Store.Settings["version"]["mobileApiVersion"] = "0.9";
			var run = app.Device(new[] { "tap sign_in_choose_server_fragment_connect", "type sign_in_choose_server_fragment_server_name http://", "tap sign_in_choose_server_fragment_connect", "wait 300" }
				.Concat(Connect(app.Address)).Concat(new[] { "screen", "dialog Open in Browser" }).ToArray());
			Assert.Contains("sign_in_choose_server_fragment_connect is disabled", run.Text);
			Assert.Contains("message: " + Strings.SignInMalFormedServerName, run.Text);
			Assert.Contains(Strings.ServerNotSupportedErrorMessage, run.Of("screen"));
			Assert.Contains("android.intent.action.VIEW http://" + app.Address + "/", run.Of("dialog Open in Browser"));
		}

		[Fact]
		public void WrongPasswordIsReportedThenTwoSiteUserPicksASite()
		{
			using var app = new AppRun();
			var run = app.Device(Connect(app.Address)
				.Concat(new[] { "type show_hide_password_edit_text x", "tap sign_in_local_auth_fragment_sign_in" })
				.Concat(SignIn("carol", "wrong")).Concat(SignIn("carol", "carol-pass")).Concat(new[] { "screen", "item android:list 1", "wait 2000" }).ToArray());
			Assert.Contains("sign_in_local_auth_fragment_sign_in is disabled", run.Text);
			Assert.Contains("message: " + Strings.LoginBadCredentials, run.Text);
			Assert.Contains("sign_in_choose_site_item_name TextView \"Sales\"", run.Of("screen"));
			lock (app.Server.Store)
				Assert.Contains(app.Server.Store.Sessions.Values, s => s.User.Username == "carol" && s.Site.UrlName == "sales");
			// The signed-in account is written to accounts.json in the data dir.
			Assert.Contains("\"Username\":\"carol\"", File.ReadAllText(Path.Combine(app.DataDir, "accounts.json")));
		}

		[Fact]
		public void SavedSessionOpensWithoutAPromptOnTheNextStart()
		{
			using var app = new AppRun();
			app.Device(Connect(app.Address).Concat(SignIn("ann", "ann-pass")).ToArray());
			// The second launch reuses the session the first launch saved.
			var restart = app.Device("wait 1000", "screen");
			Assert.DoesNotContain("SlimSignInActivity", restart.Text);
			Assert.Contains("SheetNavigator", restart.Text);
		}

		[Fact]
		public void SignInIssuesTheBackgroundTokenForALocalServer()
		{
			using var app = new AppRun();
			app.Device(Connect(app.Address).Concat(SignIn("bob", "bob-pass")).ToArray());
			lock (app.Server.Store)
			{
				Assert.NotEmpty(app.Server.Store.Tokens);
				// Every token belongs to the signed-in user and has a client id ending in
				// /background.
				Assert.All(app.Server.Store.Tokens, t => Assert.Equal(("bob", true), (t.Session.User.Username, t.ClientId.EndsWith("/background"))));
			}
		}
	}
}
