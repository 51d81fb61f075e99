/*
 * Signs in on the device through each non-password method the test server can offer, chosen by
 * setting AuthenticationTypes before the device starts. SignedIn reads the server's sessions under
 * the store lock to show which user and site a flow ended in. The device output then shows whether
 * the navigator was reached.
 */
using System.Collections.Generic;
using System.Linq;
using Seldavex.Mobile.Resources;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	[Collection("app")]
	public class SamlAndWindowsSignInTests
	{
		/// <summary>
		/// Only types the address and connects; the server's settings decide which sign-in follows.
		/// </summary>
		static string[] Connect(AppRun app) => new[] { "type sign_in_choose_server_fragment_server_name http://" + app.Address, "tap sign_in_choose_server_fragment_connect", "wait 1500" };

		static bool SignedIn(AppRun app, string user, string site)
		{
			lock (app.Server.Store)
				return app.Server.Store.Sessions.Values.Any(s => s.User.Username == user && s.Site.UrlName == site);
		}

		[Fact]
		public void SamlSignInGoesThroughTheIdentityProviderAndPicksASite()
		{
			using var app = new AppRun();
			app.Server.AuthenticationTypes = new List<string> { "Saml" };
			app.Server.SamlUser = "carol";
			// Item 1 of the site list is Sales, the site checked in the session.
			var run = app.Device(Connect(app).Concat(new[] { "screen", "item android:list 1", "wait 2000", "screen" }).ToArray());
			Assert.Contains("sign_in_choose_site_item_name TextView \"Sales\"", run.Text);
			Assert.True(SignedIn(app, "carol", "sales"));
			Assert.Contains("SheetNavigator", run.Text);
		}

		[Fact]
		public void RefusedSamlUserSeesTheErrorOverTheSignInPage()
		{
			using var app = new AppRun();
			app.Server.AuthenticationTypes = new List<string> { "Saml" };
			app.Server.SamlUser = "rex";
			// For a refused user, the identity provider's page stays in the web view and no
			// session is created.
			var run = app.Device(Connect(app).Append("screen").ToArray());
			Assert.Contains("message: " + Strings.LoginSAMLFailureMessage, run.Text);
			Assert.Contains("WebView url:http://" + app.Address + "/idp/sso", run.Of("screen"));
			lock (app.Server.Store)
				Assert.Empty(app.Server.Store.Sessions);
		}

		[Fact]
		public void SiteSamlAsksForTheUserNameBackLeavesItAndAnUnknownOneIsRefused()
		{
			using var app = new AppRun();
			app.Server.AuthenticationTypes = new List<string> { "SiteSaml" };
			// There are three connects. The first is left with back, the second gets an unknown
			// username, and the third gets a known one. The known user signs in to the default
			// site, whose url name is empty.
			var run = app.Device(Connect(app).Concat(new[] { "back", "wait 1000", "screen Back" }).Concat(Connect(app))
				.Concat(new[] { "screen", "type textFieldSiteSamlUsernameId nobody", "dialog OK", "wait 1500" })
				.Concat(Connect(app)).Concat(new[] { "type textFieldSiteSamlUsernameId sam", "dialog OK", "wait 2000", "screen" }).ToArray());
			Assert.Contains("sign_in_choose_server_fragment_connect Button", run.Of("screen Back"));
			Assert.Contains("textFieldSiteSamlUsernameId EditText \"\" hint:\"Username\"", run.Text);
			Assert.Contains("message: " + Strings.UnknownError, run.Text);
			Assert.True(SignedIn(app, "sam", ""));
			Assert.Contains("SheetNavigator", run.Text);
		}

		[Fact]
		public void WindowsIntegratedSignInNeedsNoPrompt()
		{
			using var app = new AppRun();
			app.Server.AuthenticationTypes = new List<string> { "WindowsIntegrated" };
			var run = app.Device(Connect(app).Append("screen").ToArray());
			// No credentials are typed, yet a session exists on the default site.
			Assert.True(SignedIn(app, "win", ""));
			Assert.Contains("SheetNavigator", run.Text);
		}
	}
}
