using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Android.Webkit;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile
{
	/// <summary>
	/// Runs a SAML sign-in in a given web view and reports success or failure through the callbacks
	/// when a watched URL is reached.
	/// </summary>
	public class SamlWebViewHandler : IDisposable
	{
		WebView webView;
		readonly SerialDisposable webViewClientDisposable = new SerialDisposable();

		public SamlWebViewHandler(WebView webView)
		{
			this.webView = webView;
			// JavaScript must be on, as identity provider pages depend on it.
			InitializeSamlWebView(this.webView);

		}

		void InitializeSamlWebView(WebView webview)
		{
			webview.Settings.JavaScriptEnabled = true;
			webview.LayoutParameters = new global::Android.Widget.FrameLayout.LayoutParams(global::Android.Widget.FrameLayout.LayoutParams.MatchParent, global::Android.Widget.FrameLayout.LayoutParams.MatchParent);
		}

		/// <summary>
		/// Begin an auth command
		/// </summary>
		/// <returns>The set web view client.</returns>
		/// <param name="requestUri">Server URI.</param>
		/// <param name="samlSuccessFunc">Func delegate used to test urls being accessed to verify if we are done.</param>
		/// <param name="samlWebviewCallbacks">Callbacks to signal completion.</param>
		/// <param name="webviewLoadHandler">Webview load notification handler.</param>
		public void BeginSamlAuthenticationCommand(Uri requestUri, Func<Uri, SamlUrlStatus> samlSuccessFunc, ISamlWebViewCallbacks samlWebviewCallbacks, Func<WebViewLoadNotification, Task> webviewLoadHandler)
		{
			var wvClient = new ObservableWebViewClient();
			// Load notifications are also published to other listeners through the message
			// manager.
			MessageManager.Singleton.Publish(wvClient.LoadNotifications);

			wvClient.SetShouldOverrideUrlLoading((url) =>
			{
				// Throws if the web view gives a URL that is not an absolute URI.
				var urlNew = new Uri(url);

				SamlUrlStatus urlStatus = samlSuccessFunc(urlNew);
				if (urlStatus == SamlUrlStatus.Success)
				{
					samlWebviewCallbacks.OnSamlSuccess(urlNew);
					// Returning true stops the web view from loading the matched URL once the
					// result is known.
					return true;
				}
				else if (urlStatus == SamlUrlStatus.Failure)
				{
					samlWebviewCallbacks.OnSamlFailure(new ClientException(ClientErrorCode.SamlAuthenticationFailed));

					return true;
				}
				else
				{
					return false;
				}
			});

			// SelectMany runs handlers concurrently, so a slow handler does not hold back later
			// notifications.
			var disposableObserver = wvClient.LoadNotifications
				.SelectMany(notification => Observable.FromAsync(
					() => webviewLoadHandler(notification))
					.Catch(Observable.Empty<Unit>()))
				.ObserveOnMainThread()
				.Subscribe();

			// SerialDisposable disposes the previous client and subscription when this one is
			// assigned.
			webViewClientDisposable.Disposable = new CompositeDisposable(
				wvClient, disposableObserver);

			// The client is set before loading so the first navigation is seen.
			webView.SetWebViewClient(wvClient);
			webView.LoadUrl(requestUri.AbsoluteUri);

		}

		public void Dispose()
		{
			// The client is detached before it is disposed so the web view no longer calls into
			// it.
			webView?.SetWebViewClient(null);
			webViewClientDisposable.Dispose();
		}

		/// <summary>
		/// Interface used by SamlWebViewHandler to talk back to its caller or wrapping class
		/// </summary>
		public interface ISamlWebViewCallbacks
		{
			/// <summary>
			/// Indicates Success
			/// </summary>
			/// <param name="uri">Uri.</param>
			void OnSamlSuccess(Uri uri);

			/// <summary>
			/// Indicates failure
			/// </summary>
			/// <param name="exception">Exception.</param>
			void OnSamlFailure(Exception exception);
		}

	}
}
