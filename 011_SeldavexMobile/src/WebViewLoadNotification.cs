/*
 * Immutable event describing one step of a WebView load: started, succeeded, or failed.
 * ObservableWebViewClient creates these and pushes them through its LoadNotifications stream. The
 * kind is set by the constructor that is called, and a URI is required except when an error has
 * none.
 */
using System;

namespace Seldavex.Mobile
{
	/// <summary>
	/// Web view load notification.
	/// </summary>
	public sealed class WebViewLoadNotification
	{
		/// <summary>
		/// Gets the <see cref="T:System.Uri" />
		/// </summary>
		/// <value>The uri.</value>
		public Uri Uri { get; }

		/// <summary>
		/// Gets the kind.
		/// </summary>
		/// <value>The kind.</value>
		public WebViewLoadNotificationKind Kind { get; }

		public WebViewException WebViewException { get; }
		/// <summary>
		/// Set only by the progress constructor. Error notifications leave it at 0.
		/// </summary>
		public int Progress { get; }

		public WebViewLoadNotification(Uri uri, int progress)
		{
			if (uri == null) throw new ArgumentNullException(nameof(uri));

			Uri = uri;

			// OnPageStarted passes 0, which gives Started. OnPageFinished passes view.Progress, so
			// a value such as 100 gives Success. A finished page that reports 0 would also be
			// classed as Started.
			Kind = progress == 0
				? WebViewLoadNotificationKind.Started
				: WebViewLoadNotificationKind.Success;

			Progress = progress;
		}

		public WebViewLoadNotification(Uri uri, WebViewException webViewException)
		{
			if (uri == null)
				throw new ArgumentNullException(nameof(uri));

			if (webViewException == null)
				throw new ArgumentNullException(nameof(webViewException));

			Uri = uri;

			Kind = WebViewLoadNotificationKind.Error;
			WebViewException = webViewException;
		}

		/// <summary>
		/// Uri stays null here. HandleError uses this constructor when the failing URL cannot be
		/// parsed, so consumers must check Uri before using it.
		/// </summary>
		public WebViewLoadNotification(WebViewException webViewException)
		{
			if (webViewException == null)
				throw new ArgumentNullException(nameof(webViewException));

			Kind = WebViewLoadNotificationKind.Error;
			WebViewException = webViewException;
		}

	}
}
