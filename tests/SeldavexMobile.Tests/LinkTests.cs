/*
 * Checks opening views from links: first on the device, then by calling the parser and
 * LoadUriController directly. Both direct tests reset the static DeepLinkingDependency.Instance.
 * The controller reads it through a lambda on each load, so assigning it before a link sets who is
 * signed in. Each outcome arrives as a message on MessageManager.Singleton: a cancel message with
 * a reason when a link is refused, or a dismiss-progress message once the view opens.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.SharedPlatform;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.ViewModel;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	// Links to views: opened on the device against the server stand-in, then the parsing and the rules that refuse a link.
	[Collection("app")]
	public class LinkTests
	{
		[Fact]
		public void ALinkIsRefusedBeforeSignInOpensItsViewAfterAndBackFromASecondLinkReachesTheCollection()
		{
			using var app = new AppRun();
			var link = "open seldavex://" + app.Address + "/views/Superstore/Overview";
			// The same link is opened before sign-in, where it is refused with a dialog, and after
			// sign-in, where it opens the view. A link with only a workbook after views leaves the
			// app on the navigator and shows no dialog.
			var run = app.Device(link, "wait 500", "screen Out", "dialog OK",
				"type sign_in_choose_server_fragment_server_name http://" + app.Address, "tap sign_in_choose_server_fragment_connect", "wait 1500",
				"type sign_in_local_auth_fragment_username ann", "type show_hide_password_edit_text ann-pass", "tap sign_in_local_auth_fragment_sign_in", "wait 2500",
				link, "wait 1000", "screen", "back", "screen Back",
				"open seldavex://" + app.Address + "/views/Superstore/Product", "wait 1500", "screen Second", "back", "screen Left", "open seldavex://" + app.Address + "/views/Superstore", "screen NoPath");
			Assert.Contains("activity: SlimSignInActivity", run.Of("screen Out"));
			Assert.Contains("dialog: \"" + Strings.DeepLinkNotSignedInError + "\"", run.Of("screen Out"));
			Assert.Contains("activity: InteractiveActivity", run.Of("screen"));
			Assert.Contains("url:http://" + app.Address + "/views/Superstore/Overview?", run.Of("screen"));
			Assert.Contains("shown: ProgressActivity", run.Of("screen"));
			Assert.Contains("activity: SheetNavigatorActivity", run.Of("screen Back"));
			Assert.Matches("url:http://" + app.Address + "/views/Superstore/Product\\?\\S* title:\"Product\"", run.Of("screen Second"));
			Assert.Contains("activity: SheetNavigatorActivity", run.Of("screen Left"));
			Assert.Contains("activity: SheetNavigatorActivity", run.Of("screen NoPath"));
			Assert.DoesNotContain("dialog:", run.Of("screen NoPath"));
		}

		/// <summary>
		/// The second argument is true only when the address starts with https.
		/// </summary>
		static ServerUri Server(string uri) => new ServerUri(new Uri(uri), uri.StartsWith("https"));

		[Fact]
		public void LinksNameTheirSiteAndViewInEitherPathFormAndNeedAViewPath()
		{
			DeepLinkingDependency.Instance = null;
			var parser = new LoadInteractiveViewJobParser(new DnsResolver());
			// Three forms are parsed: the app scheme with a /#/site/x/views path, a web link with
			// /t/x/views, and a plain /views path with no site. The hash form comes out with an
			// https scheme, and a link without a site gets an empty site identifier.
			var hash = (LoadInteractiveViewJob)parser.TryParse(new Uri("seldavex://127.0.0.1:8/#/site/sales/views/Pipeline/Deals"));
			var share = (LoadInteractiveViewJob)parser.TryParse(new Uri("https://127.0.0.1:8/t/sales/views/Pipeline/Deals"));
			var plain = (LoadInteractiveViewJob)parser.TryParse(new Uri("seldavex://127.0.0.1:8/views/Superstore/Overview"));
			Assert.Equal(("127.0.0.1", "sales", "Pipeline/Deals", "https"), (hash.ServerHostname, hash.SiteIdentifier, hash.Path, hash.Uri.Scheme));
			Assert.Equal(("sales", "Pipeline/Deals"), (share.SiteIdentifier, share.Path));
			Assert.Equal(("", "Superstore/Overview"), (plain.SiteIdentifier, plain.Path));
			// A path with no view after the workbook throws FormatException; TryParse does not
			// return null here.
			Assert.Throws<FormatException>(() => parser.TryParse(new Uri("seldavex://127.0.0.1:8/views/Superstore")));
		}

		sealed class Handler : ICommandHandler<DeepLinkCommand>
		{
			/// <summary>
			/// Records every uri the controller passes on, which shows that refused links never get
			/// this far.
			/// </summary>
			public readonly List<Uri> Handled = new List<Uri>();
			public void Handle(DeepLinkCommand command) => Handled.Add(command.Uri);
		}

		[Fact]
		public async Task ALinkIsRefusedUnlessSignedInToItsServerAndSite()
		{
			var handler = new Handler();
			// The last argument reads the static at call time, so Load can change who is signed in
			// by assigning it.
			var controller = new LoadUriController(new LoadInteractiveViewJobParser(new DnsResolver()), handler, () => null, () => DeepLinkingDependency.Instance);
			controller.Start();
			async Task<string> Load(string link, DeepLinkingDependency signedIn)
			{
				DeepLinkingDependency.Instance = signedIn;
				// The subscription is made before LoadUri, so a message sent during that call is
				// not missed. FirstAsync takes whichever outcome comes first, and the ten-second
				// limit fails the test if neither arrives.
				var outcome = MessageManager.Singleton.GetObservable<DeepLinkingCancelMessage>().Select(m => m.Reason)
					.Merge(MessageManager.Singleton.GetObservable<DismissProgressViewMessage>().Select(_ => "opened")).FirstAsync().ToTask();
				Assert.True(controller.LoadUri(new Uri(link)));
				return await outcome.WaitAsync(TimeSpan.FromSeconds(10));
			}
			// Signed in to the local http server on site sales.
			var sales = new DeepLinkingDependency(null, null, Server("http://127.0.0.1:8"), "sales");
			Assert.Equal(Strings.DeepLinkPublicNotSupportedError, await Load("seldavex://public.seldavex.com/views/A/B", null));
			Assert.Equal(Strings.DeepLinkNotSignedInError, await Load("seldavex://127.0.0.1:8/t/sales/views/Pipeline/Deals", null));
			Assert.Equal(Strings.DeepLinkSignedIntoDifferentServerError, await Load("seldavex://127.0.0.2:8/t/sales/views/Pipeline/Deals", sales));
			Assert.Equal(Strings.DeepLinkSignedIntoDifferentSiteError, await Load("seldavex://127.0.0.1:8/views/Superstore/Overview", sales));
			// None of the four refused links reached the handler.
			Assert.Empty(handler.Handled);
			// A host that resolves to the signed-in server counts as that server; the app scheme follows its http.
			Assert.Equal("opened", await Load("seldavex://localhost:8/t/sales/views/Pipeline/Deals", sales));
			Assert.Equal(new Uri("http://127.0.0.1:8/t/sales/views/Pipeline/Deals"), Assert.Single(handler.Handled));
			// Cleared so the signed-in state does not leak into later tests.
			DeepLinkingDependency.Instance = null;
		}
	}
}
