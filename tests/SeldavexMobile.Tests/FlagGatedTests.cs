/*
 * Covers what feature flags switch on, setting each flag through the app's test action server as a
 * test tool does. Running starts the app on the device and hands the steps a screen() reader.
 * Because every running app tries to listen on port 10110, it first waits for the port to be free
 * and starts again if this app still failed to take it. SignIn logs ann in over the socket and
 * returns her favorite sheet ids, which the offline and background-refresh facts then look for in
 * the app's caches. A flag set inside Running is still set in a later app.Device run of the same
 * app.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Seldavex.Mobile.Core;
using Xunit;
using static Seldavex.Mobile.Tests.ActionServerTests;

namespace Seldavex.Mobile.Tests
{
	// The parts a feature flag gates, with the flag set through the test action server as a test tool sets it.
	[Collection("app")]
	public class FlagGatedTests
	{
		/// <summary>
		/// Polls up to 120 times, 500 ms apart (about 60 s), and returns quietly when time runs
		/// out, so callers assert afterwards.
		/// </summary>
		static void Wait(Func<bool> done) { for (var i = 0; i < 120 && !done(); i++) Thread.Sleep(500); }

		// Runs the app while the steps talk to its action server; screen() prints what the device printed so far.
		// The port is shared with every running app: the run starts again until this app holds it.
		static void Running(AppRun app, Action<Func<string>> steps)
		{
			var held = true;
			for (var tries = 0; held && tries < 10; tries++)
			{
				// Waits until a connect is refused, that is until no app is listening on the port.
				Wait(() => { try { new TcpClient("127.0.0.1", 10110).Dispose(); return false; } catch (SocketException) { return true; } });
				var output = new StringBuilder();
				using var device = app.StartDevice(output);
				var mark = 0;
				// Unlike Device in ActionServerTests, this returns everything printed so far up to
				// the new marker, not only the last command's output.
				string Screen()
				{
					var marker = "> wait " + ++mark + "\n";
					device.StandardInput.WriteLine("screen\nwait " + mark);
					var text = Until(() => { lock (output) return output.ToString(); }, t => t.Contains(marker));
					return text.Substring(0, text.IndexOf(marker));
				}
				// The first screen tells whether this app failed to open its listener; if so the
				// steps are skipped and the loop starts the app again, up to 10 times, and either
				// way the app is asked to quit and killed after 30 s so the port is released.
				try { if (!(held = Screen().Contains("Cannot start tcp listener"))) steps(Screen); }
				finally { device.StandardInput.WriteLine("quit"); if (!device.WaitForExit(30000)) device.Kill(); }
			}
			Assert.False(held, "another app holds port 10110");
		}

		// Signs ann in through the test action server and returns the ids of her favorite sheets (a workbook's are its views').
		static string[] SignIn(AppRun app, Func<string> screen)
		{
			Send("TestCore#Logon#data={\"Server\":\"127.0.0.1\",\"Port\":" + app.Server.Port + ",\"UserName\":\"ann\",\"UserDisplayName\":\"Ann Lee\",\"Password\":\"ann-pass\","
				+ "\"Sites\":[{\"SiteIdentifier\":\"\",\"SiteName\":\"Default\",\"SheetImageCachingAllowed\":true}]}");
			Assert.Contains("activity: SheetNavigatorActivity", Until(screen, s => s.Contains("SheetNavigatorActivity")));
			// A favorite workbook, whose Workbook is null, contributes the ids of all its views; a
			// favorite view contributes its own id.
			lock (app.Server.Store)
				return app.Server.Store.Favorites.Where(m => m.User.Username == "ann").SelectMany(m => m.Item.Workbook == null ? m.Item.Views.ToArray() : new[] { m.Item })
					.Select(v => v.Id.ToString()).ToArray();
		}

		[Fact]
		public void TheGalleryButtonShowsWithItsFlagAndOpensTheBundledGallery()
		{
			using var app = new AppRun();
			Running(app, screen =>
			{
				// Before the flag is set, the server chooser has no gallery button.
				Assert.DoesNotContain("buttonOpenGallery", Until(screen, s => s.Contains("sign_in_choose_server_fragment_connect")));
				Assert.Equal("UpdateBooleanValue", Send("TestFeatureFlags#UpdateBooleanValue#key=uiGalleryButton#value=true"));
			});
			// This run starts the app again and expects the button, so the flag set above must
			// have been kept.
			var run = app.Device("tap buttonOpenGallery", "wait 1500", "screen", "item viewCollectionViewSheetNavigatorId 0", "wait 1500", "screen Preview");

			Assert.Contains("activity: SheetNavigatorActivity \"Gallery\"", run.Of("screen"));
			// The gallery comes from the app's bundled assets, listed in the order Sales,
			// Staffing, Flights.
			Assert.Matches("image:file:///android_asset/Gallery/en/sales-overview.png\n.*\"Sales\"\n.*\"Sales by month and by region.\"(.|\n)*\"Staffing\"(.|\n)*\"Flights\"", run.Of("screen"));
			Assert.Matches("\"Overview\"\n.*\n.*PhotoView image:file:///android_asset/Gallery/en/sales-overview.png", run.Of("screen Preview"));
		}

		[Fact]
		public async System.Threading.Tasks.Task WithTheOfflineFlagTheFavoritesDocumentsAreCachedAndServedOnLoopback()
		{
			using var app = new AppRun();
			// The sheet cache is kept per server host under the app's data folder.
			var cache = Path.Combine(app.DataDir, "app_sheetImageStorage", "cache", "127.0.0.1");
			var ids = new string[0];
			Running(app, screen =>
			{
				Assert.Equal("UpdateBooleanValue", Send("TestFeatureFlags#UpdateBooleanValue#key=uiOfflineMode#value=true"));
				ids = SignIn(app, screen);
				// Each favorite sheet should get a 1.document; the wait ends once all exist, and
				// the check after Running names any that never appeared.
				Wait(() => ids.All(id => File.Exists(Path.Combine(cache, "sheetvizzes", "sheet" + id, "1.document"))));
			});
			Assert.All(ids, id => Assert.True(File.Exists(Path.Combine(cache, "sheetvizzes", "sheet" + id, "1.document")), id));

			// The app's loopback web server, started as the app starts it, over the caches the app filled.
			IFolder Folder(string name) => new PlatformFolder(Path.Combine(cache, name), new PlatformFileFactory());
			var server = OfflineLocalWebServer.Instance;
			// The web server is started as the app starts it, over the view and static asset
			// caches the app filled.
			server.Start(new SheetVizCache(Folder("sheetvizzes")), new ServerStaticAssetCache(Folder("serverstaticassets")));
			try
			{
				using var http = new HttpClient();
				var request = new HttpRequestMessage(HttpMethod.Get, server.GetOfflineViewUrl(ids[0]));
				// The view page is served only with the server's security key in the accesskey
				// header; the same URL without it gets 501, while the CSS asset, resolved against
				// the view URL's host and port, is served without the key.
				request.Headers.Add("accesskey", server.SecurityKey);
				string name;
				lock (app.Server.Store) name = app.Server.Store.Views.First(v => v.Id.ToString() == ids[0]).Name;
				// The offline page's title is the view's name from the store.
				Assert.Contains("<title>" + name + "</title>", await (await http.SendAsync(request)).Content.ReadAsStringAsync());
				Assert.Contains("img.viz", await http.GetStringAsync(new Uri(server.GetOfflineViewUrl(ids[0]), "/offline/assets/v1/css/viz.css")));
				Assert.Equal(501, (int)(await http.GetAsync(server.GetOfflineViewUrl(ids[0]))).StatusCode);
			}
			finally { server.Stop(); }
		}

		[Fact]
		public void ABackgroundRefreshFetchesTheFavoritesImagesAnew()
		{
			using var app = new AppRun();
			Running(app, screen =>
			{
				var ids = SignIn(app, screen);
				string Images() => Send("TestStorage#GetCacheImages#serverId=127.0.0.1#siteId=");
				Wait(() => ids.All(id => Images().Contains("\"sheet" + id + ".png\"")));
				Send("TestStorage#ClearCacheImages#serverId=127.0.0.1#siteId=");
				// The image cache was cleared just before, so the images found after the fetch
				// finishes, with state "0", can only come from that fetch.
				Assert.Equal("PerformBackgroundFetch", Send("TestBackgroundRefresh#PerformBackgroundFetch"));
				Until(() => Send("TestBackgroundRefresh#GetBackgroundSessionState"), s => s == "0");
				var images = Images();
				Assert.All(ids, id => Assert.Contains("\"sheet" + id + ".png\"", images));
			});
		}
	}
}
