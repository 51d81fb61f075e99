using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Annotation;
using Android.Graphics;
using Android.Net.Http;
using Android.Webkit;
using Java.Lang;
using Seldavex.Mobile.Core;
using Debug = System.Diagnostics.Debug;
using Uri = System.Uri;

namespace Seldavex.Mobile
{
	/// <summary>
	/// Turns web view callbacks into a stream of load notifications and times page loads for
	/// analytics when EnableWebViewAnalytics is set.
	/// </summary>
	public sealed class ObservableWebViewClient : WebViewClient
	{

		private readonly ISubject<WebViewLoadNotification> loadNotificationSubject
			= new Subject<WebViewLoadNotification>();

		/// <summary>
		/// Counts pending navigations: set to 1 on the first page start, raised on each URL
		/// override and lowered on each page finish, so the load timer stops only when it returns
		/// to 0.
		/// </summary>
		private int _running;

        private Func<string, bool> _shouldOverrideUrlLoading;
        public bool EnableWebViewAnalytics { get; set; }

        /// <summary>
        /// Static, so it is shared by every client; once one page load finishes with analytics on,
        /// later clients time their loads as cached.
        /// </summary>
        private static bool isCached;
	    private AnalyticsHandle startLoadingTimeHandle;
        private AnalyticsHandle cachedWebViewLoadingTimeHandle;

	    public ObservableWebViewClient()
        {
			_shouldOverrideUrlLoading = DefaultShouldOverrideUrlLoading;
		}

		/// <summary>
		/// Used by the Android runtime when it rebuilds the managed wrapper for an existing Java
		/// object.
		/// </summary>
		public ObservableWebViewClient(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			_shouldOverrideUrlLoading = DefaultShouldOverrideUrlLoading;

			var analytics = Analytics.Instance;
			analytics.Track(Marker.ObservableWebViewClient, "DefaultConstructor", "called");
		}

		public IObservable<WebViewLoadNotification> LoadNotifications {
			get { return loadNotificationSubject.AsObservable(); }
		}

		private static bool DefaultShouldOverrideUrlLoading(string url)
		{
			return false;
		}

		/// <summary>
		/// Cleared when the cached web view is discarded, so the next load is timed as a non-cached
		/// one again.
		/// </summary>
		public static void SetIsCached(bool cachedState)
        {
			isCached = cachedState;
		}
		//this is to be set so we know when to stop the timer
	    public void SetShouldOverrideUrlLoading(Func<string, bool> shouldOverrideUrlLoading)
	    {
		    // A null handler falls back to the default, which never overrides a navigation.
		    _shouldOverrideUrlLoading = shouldOverrideUrlLoading ?? DefaultShouldOverrideUrlLoading;

		    // The cached-load timer starts here, not in OnPageStarted, so setting the handler
		    // marks the start of a cached load.
		    if (isCached && EnableWebViewAnalytics)
		    {
		        cachedWebViewLoadingTimeHandle
		            = Analytics.Instance.TrackTime(Marker.WebViewLoading,
		                new Dictionary<string, string> {{AnalyticsAttrKey.WebViewLoadCondition.ToString(), "CachedWebView"}});
		        cachedWebViewLoadingTimeHandle.Start();
		    }
        }

#pragma warning disable

        //Recommended to use this method instead of deprecated ones
		public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
		{
		    // Error code and description may be null; request is used without a check.
		    if (!request.IsForMainFrame)
		    {
		        return;
		    }
		    HandleError(view, error?.ErrorCode, error?.Description, request.Url.ToString());
		}

		// Deprecated since Android API 23
        [Obsolete]
		public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
		{
		    HandleError(view, errorCode, description, failingUrl);
		}

	    private void HandleError(WebView view, ClientError? errorCode, string description, string failingUrl)
        {
            var fromUrl = CreateUri(failingUrl);

            // A failing URL that cannot be parsed still gives an error notification, just one with
            // no Uri.
            var notification = fromUrl != null
                ? new WebViewLoadNotification(fromUrl, new PageLoadFailException(description, errorCode))
                : new WebViewLoadNotification(new PageLoadFailException(description, errorCode));

            loadNotificationSubject.OnNext(notification);
        }

		/// <summary>
		/// Called when the page started loading.
		/// </summary>
		/// <param name="view">The <see cref="T:Android.Webkit.WebView" />.</param>
		/// <param name="url">The URL of the page.</param>
		/// <param name="favicon">The favicon of the page.</param>
		public override void OnPageStarted(WebView view, string url, Bitmap favicon)
		{
			// Only the first start in a chain of redirects starts the timer; later starts while
			// loads are pending leave it running.
			if (_running < 1)
			{
				_running = 1;
				if (EnableWebViewAnalytics)
				{
				    startLoadingTimeHandle = Analytics.Instance.TrackTime(Marker.WebViewLoading,
				        new Dictionary<string, string>
				        {
				            {AnalyticsAttrKey.WebViewLoadCondition.ToString(), "NonCachedWebView"}
				        });
				    startLoadingTimeHandle.Start();
				}
			}
			base.OnPageStarted(view, url, favicon);
			// Progress 0 makes the notification's Kind Started.
			loadNotificationSubject.OnNext(new WebViewLoadNotification(new Uri(url), 0));
		}

		/// <summary>
		/// Called when the page finished loading.
		/// </summary>
		/// <param name="view">The <see cref="T:Android.Webkit.WebView" />.</param>
		/// <param name="url">The URL of the page.</param>
		public override void OnPageFinished(WebView view, string url)
		{
			// A nonzero progress makes this a Success notification; a progress of 0 here would be
			// reported as Started.
			loadNotificationSubject.OnNext(new WebViewLoadNotification(new Uri(url), view.Progress));
		    // With 2 pending navigations and 3 finishes, the count passes 0 at the second finish
		    // and goes negative, so the timer stops only once.
		    if (--_running == 0 && EnableWebViewAnalytics)
			{
                startLoadingTimeHandle?.Stop();
                isCached = true;
            }
			if (isCached && EnableWebViewAnalytics)
            {
			    cachedWebViewLoadingTimeHandle?.Stop();
			}
		}

		/// <summary>
		/// Called when there is an SSL error.
		/// </summary>
		/// <param name="view">The <see cref="T:Android.Webkit.WebView" />.</param>
		/// <param name="handler">The handler.</param>
		/// <param name="error">The <see cref="T:Android.Net.Http.SslError" />.</param>
		public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
		{
			// Throws if the chosen URL string is null or not an absolute URI.
			var fromUrl = error != null ? new Uri(error.Url) : new Uri(view.Url);
			loadNotificationSubject.OnNext(new WebViewLoadNotification(fromUrl, new SslErrorException(error)));
			if (handler != null)
			{
				// Cancelling makes the web view refuse the page rather than go on past the
				// certificate error.
				handler.Cancel();
			}
		}

		/// <summary>
		/// Notifies the host application that an HTTP error has been received from the server while loading a resource.
		/// </summary>
		/// <param name="view">The <see cref="T:Android.Webkit.WebView" />.</param>
		/// <param name="request">The <see cref="T:Android.Webkit.IWebResourceRequest" />.</param>
		/// <param name="errorResponse">The <see cref="T:Android.Webkit.WebResourceResponse" />.</param>
		public override void OnReceivedHttpError(WebView view, IWebResourceRequest request,
			WebResourceResponse errorResponse)
		{
			base.OnReceivedHttpError(view, request, errorResponse);
			loadNotificationSubject.OnNext(new WebViewLoadNotification(new Uri(request.Url.ToString()),
				new HttpErrorException(request, errorResponse)));
		}

		/// <summary>
		/// Deprecated Since API level 24
		/// Override this method to provide custom navigation behavior for the WebView.
		/// </summary>
		/// <remarks>
		/// Deprecated since API level 24, use ShouldOverrideUrlLoading(Android.Webkit.WebView, Android.Webkit.IWebResourceRequest) instead.
		/// Notify the host application of a resource request and allow the application to return the data.
		/// </remarks>
		/// <param name="view">The <see cref="T:Android.Webkit.WebView" />.</param>
		/// <param name="url">The URL of the resource.</param>
		/// <returns></returns>
		[Obsolete]
		public override bool ShouldOverrideUrlLoading(WebView view, string url)
		{
			// Each redirect adds a pending load that OnPageFinished must take off before the timer
			// stops.
			_running += 1;
			return _shouldOverrideUrlLoading(url);
		}

		/// <summary>
		/// Invoked when the WebView is about to navigate to a new page.
		/// </summary>
		/// <remarks>
		/// This method is called on every navigation, regardless of whether it is a "real" page navigation, a client side redirect,
		/// or a content iframe navigation. For example, an iframe with a "src" of "http://example.com" would cause this method to
		/// be invoked. However, the API surface is intended to provide the flexibility to only look at "real" page navigation events.
		/// </remarks>
		/// <param name="view">The <see cref="T:Android.Webkit.WebView" />.</param>
		/// <param name="request">The <see cref="T:Android.Webkit.IWebResourceRequest" />.</param>
		[TargetApi(Value = (int) global::Android.OS.BuildVersionCodes.N)]
		public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
		{
			_running += 1;
			string url = request.Url.ToString();
			return _shouldOverrideUrlLoading(url);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:Android.Webkit.WebViewClient"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">If true, release both managed and unmanaged resources. If false, release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_shouldOverrideUrlLoading = DefaultShouldOverrideUrlLoading;
				// Completes the stream so subscribers such as SamlWebViewHandler end their
				// subscriptions.
				loadNotificationSubject.OnCompleted();
			    startLoadingTimeHandle?.AbortTimer(abortTimer: true);
			    cachedWebViewLoadingTimeHandle?.AbortTimer(abortTimer: true);
                startLoadingTimeHandle?.Dispose();
			    cachedWebViewLoadingTimeHandle?.Dispose();
			}
			base.Dispose(disposing);
		}

	    private Uri CreateUri(string url)
	    {
	        Uri fromUri = null;
	        var newUrl = url;
	        try
	        {
	            // Relative strings also count as parsed here; only strings that fail both ways are
	            // unescaped and tried again as absolute URIs.
	            if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out fromUri))
	            {
	                url = Uri.UnescapeDataString(url);
	                fromUri = new Uri(url);
	            }
	        }
	        catch (FormatException ex)
	        {
	            ex.Data.Add("Fromurl", $"{newUrl}");
	            Analytics.Instance.Report(ex, Analytics.SeverityLevel.Warning);
                Log.Debug(this, $"Unable to create Uri from {newUrl}.");
                // A null result makes HandleError send an error notification with no Uri.
                return null;
	        }
	        return fromUri;
	    }
    }
}
