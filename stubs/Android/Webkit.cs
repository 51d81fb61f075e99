// Stands in for Android.Webkit of Mono.Android: the web view fetches pages over HTTP itself (redirects asked of its client, cookies kept in CookieManager),
// runs the page's <script>s and evaluated scripts in Jint (location.href, window.open, postMessage, setTimeout, document.title, history.replaceState, its JavaScript interfaces), records scripts and renders nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using StandIn;

namespace Android.Webkit
{
	public enum ClientError { Unknown = -1, Authentication = -4, BadUrl = -12, Connect = -6, HostLookup = -2, ProxyAuthentication = -5, Timeout = -8, UnsupportedScheme = -10 }
	public class CookieManager : Java.Lang.Object
	{
		sealed class Cookie { public string Name, Value, Domain, Path; public bool Session; }
		readonly List<Cookie> cookies = new List<Cookie>();
		private protected CookieManager() { }
		public static CookieManager Instance { get; } = new CookieManager();
		public virtual string GetCookie(string url)
		{
			if (!System.Uri.TryCreate(url, UriKind.Absolute, out var u)) return null;
			lock (cookies)
			{
				var s = string.Join("; ", cookies.Where(c => (u.Host == c.Domain || u.Host.EndsWith("." + c.Domain)) && u.AbsolutePath.StartsWith(c.Path)).Select(c => c.Name + "=" + c.Value));
				return s.Length == 0 ? null : s;
			}
		}
		public virtual void SetCookie(string url, string value)
		{
			if (!System.Uri.TryCreate(url, UriKind.Absolute, out var u) || value == null) return;
			var parts = value.Split(';').Select(p => p.Trim()).ToArray();
			var eq = parts[0].IndexOf('=');
			if (eq <= 0) return;
			var c = new Cookie { Name = parts[0].Substring(0, eq), Value = parts[0].Substring(eq + 1), Domain = u.Host, Path = "/", Session = true };
			var gone = false;
			foreach (var p in parts.Skip(1))
			{
				var kv = p.Split('=', 2);
				var k = kv[0].ToLowerInvariant(); var v = kv.Length > 1 ? kv[1] : "";
				if (k == "domain" && v.Length > 0) c.Domain = v.TrimStart('.');
				else if (k == "path" && v.StartsWith("/")) c.Path = v;
				else if (k == "max-age") { c.Session = false; gone |= int.TryParse(v, out var n) && n <= 0; }
				else if (k == "expires") { c.Session = false; gone |= DateTimeOffset.TryParse(v, out var d) && d < DateTimeOffset.UtcNow; }
			}
			lock (cookies)
			{
				cookies.RemoveAll(x => x.Name == c.Name && x.Domain == c.Domain && x.Path == c.Path);
				if (!gone) cookies.Add(c);
			}
		}
		public virtual void RemoveSessionCookie() { lock (cookies) cookies.RemoveAll(c => c.Session); }
		public virtual void RemoveAllCookie() { lock (cookies) cookies.Clear(); }
	}
	public sealed class CookieSyncManager : Java.Lang.Object
	{
		private CookieSyncManager() { }
		public static CookieSyncManager CreateInstance(Context context) => new CookieSyncManager();
	}
	public class GeolocationPermissions : Java.Lang.Object
	{
		private protected GeolocationPermissions() { }
		public interface ICallback { void Invoke(string origin, bool allow, bool retain); }
	}
	public interface IValueCallback { void OnReceiveValue(Java.Lang.Object value); }
	public interface IWebResourceRequest { Android.Net.Uri Url { get; } bool IsForMainFrame { get; } }
	/// <summary>
	/// IsForMainFrame is always true here, even for requests that on Android come from subframes.
	/// </summary>
	sealed class WebRequest : Java.Lang.Object, IWebResourceRequest { internal WebRequest(string u) { Url = Android.Net.Uri.Parse(u); } public Android.Net.Uri Url { get; } public bool IsForMainFrame => true; }
	[AttributeUsage(AttributeTargets.Method)] public sealed class JavascriptInterfaceAttribute : Attribute { }
	public class SslErrorHandler : Java.Lang.Object
	{
		private protected SslErrorHandler() { }
		internal SslErrorHandler(int _) { }
		/// <summary>
		/// Cancel does nothing here; on Android it stops the load that met the certificate error.
		/// </summary>
		public virtual void Cancel() { }
	}
	public class WebBackForwardList : Java.Lang.Object
	{
		readonly List<string> urls;
		private protected WebBackForwardList() { }
		internal WebBackForwardList(List<string> urls, int index) { this.urls = urls; CurrentIndex = index; }
		public virtual WebHistoryItem GetItemAtIndex(int index) => index >= 0 && index < urls.Count ? new WebHistoryItem(urls[index]) : null;
		public virtual int CurrentIndex { get; }
		public int Size => urls.Count;
	}
	public class WebChromeClient : Java.Lang.Object
	{
		public WebChromeClient() { }
		public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback) { }
	}
	public class WebHistoryItem : Java.Lang.Object
	{
		private protected WebHistoryItem() { }
		internal WebHistoryItem(string url) { Url = url; }
		public virtual string Url { get; }
	}
	public abstract class WebResourceError : Java.Lang.Object
	{
		private protected WebResourceError() { }
		internal static WebResourceError Of(ClientError c, string d) => new Impl(c, d);
		public string Description { get; private protected set; }
		public abstract ClientError ErrorCode { get; }
		sealed class Impl : WebResourceError { internal Impl(ClientError c, string d) { ErrorCode = c; Description = d; } public override ClientError ErrorCode { get; } }
	}
	public class WebResourceResponse : Java.Lang.Object
	{
		private protected WebResourceResponse() { }
		internal WebResourceResponse(int code, string reason) { StatusCode = code; ReasonPhrase = reason; }
		public virtual string ReasonPhrase { get; }
		public virtual int StatusCode { get; }
	}
	public abstract class WebSettings : Java.Lang.Object
	{
		private protected WebSettings() { }
		internal static WebSettings Create() => new Impl();
		sealed class Impl : WebSettings { }
		public virtual void SetGeolocationEnabled(bool flag) => GeolocationEnabled = flag;
		public bool GeolocationEnabled { get; private set; }
		public virtual bool BuiltInZoomControls { get; set; }
		public virtual bool DisplayZoomControls { get; set; } = true;
		public virtual bool JavaScriptEnabled { get; set; }
		public virtual bool LoadWithOverviewMode { get; set; }
		public virtual string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 9; StandIn) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/70.0 Mobile Safari/537.36";
		public virtual bool UseWideViewPort { get; set; }
	}
	public class WebView : Android.Widget.FrameLayout
	{
		static readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };
		WebViewClient client = new WebViewClient();
		readonly List<string> history = new List<string>();
		int index = -1;
		CancellationTokenSource cts;
		private protected WebView() { }
		public WebView(Context context) : base(context) { }
		public Dictionary<string, Java.Lang.Object> Interfaces { get; } = new Dictionary<string, Java.Lang.Object>();
		public string Title { get; private set; }
		public string Content { get; private set; }
		public virtual void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => Interfaces[interfaceName] = obj;
		public virtual bool CanGoBack() => index > 0;
		public virtual void ClearHistory() { if (index < 0) return; var u = history[index]; history.Clear(); history.Add(u); index = 0; }
		public virtual WebBackForwardList CopyBackForwardList() => new WebBackForwardList(history.ToList(), index);
		/// <summary>
		/// This only stops a running load; after Android's Destroy the view must not be used again,
		/// while this one stays fully usable.
		/// </summary>
		public virtual void Destroy() => StopLoading();
		public virtual void EvaluateJavascript(string script, IValueCallback resultCallback)
		{
			AndroidHost.Record(AndroidHost.Scripts, script);
			var value = Script(script);
			// An undefined result or a failing script reaches the callback as null here, whereas
			// Android passes the string "null".
			if (resultCallback != null) AndroidHost.Post(() => resultCallback.OnReceiveValue(value == null ? null : new Java.Lang.String(value)));
		}
		Jint.Engine js;
		int page;
		const string Prelude = "var window = this, __on = [];" +
			"var location = { get href() { return __url(); }, set href(u) { __go(String(u)); } };" +
			"var navigator = { userAgent: __ua };" +
			"function setTimeout(f, ms) { __later(f, ms || 0); }" +
			"window.addEventListener = function (t, f) { if (t === 'message') __on.push(f); };" +
			"window.postMessage = function (d) { setTimeout(function () { for (var i = 0; i < __on.length; i++) __on[i]({ data: d }); }, 0); };" +
			"window.open = function (u) { location.href = u; };" +
			"var document = { get title() { return __title(); }, set title(t) { __retitle(String(t)); } };" +
			"var history = { replaceState: function (s, t, u) { __replace(String(u)); } };";
		void NewPage()
		{
			var at = ++page;
			var e = js = new Jint.Engine();
			e.SetValue("__url", new Func<string>(() => Url)).SetValue("__ua", Settings.UserAgentString)
				.SetValue("__go", new Action<string>(u => AndroidHost.Post(() => { if (at == page) Follow(new System.Uri(new System.Uri(Url), u).ToString()); })))
				.SetValue("__title", new Func<string>(() => Title)).SetValue("__retitle", new Action<string>(t => { if (at == page) Title = t; }))
				.SetValue("__replace", new Action<string>(u => { if (at == page && index >= 0) InPage(history[index] = OriginalUrl = Url = new System.Uri(new System.Uri(Url), u).ToString()); }))
				.SetValue("__later", new Action<Jint.Native.JsValue, double>((f, ms) => Task.Delay((int)ms).ContinueWith(_ => AndroidHost.Post(() => { if (at == page) lock (e) try { e.Invoke(f); } catch (System.Exception) { } }))));
			foreach (var i in Interfaces) e.SetValue(i.Key, i.Value);
			e.Execute(Prelude);
			// Page scripts run here even when Settings.JavaScriptEnabled is false, whereas Android
			// runs no scripts unless JavaScript is enabled.
			foreach (Match m in Regex.Matches(Content ?? "", "<script>(.*?)</script>", RegexOptions.Singleline)) Script(m.Groups[1].Value);
		}
		string Script(string script)
		{
			if (js == null) NewPage(); // a web view that loaded nothing yet holds a blank page
			var e = js;
			lock (e)
				try { var r = e.SetValue("__r", e.Evaluate(script)).Evaluate("JSON.stringify(__r)"); return r is Jint.Native.JsString ? r.ToString() : null; }
				catch (System.Exception) { return null; }
		}
		// An in-page navigation (the address replaced by the page's script) starts no load; like the web view of the app's era it reports the page finished.
		void InPage(string url) { var at = page; AndroidHost.Post(() => { if (at == page) client.OnPageFinished(this, url); }); }
		void Follow(string url) { if (!client.ShouldOverrideUrlLoading(this, new WebRequest(url))) Load(url, true); }
		public virtual void GoBack() { if (CanGoBack()) Load(history[--index], false); }
		public virtual void LoadUrl(string url) => Load(url, true);
		public virtual void OnPause() { }
		public virtual void OnResume() { }
		public virtual void Reload() { if (index >= 0) Load(history[index], false); }
		public virtual void SetInitialScale(int scaleInPercent) { }
		/// <summary>
		/// The client is ignored here, so no geolocation prompt is ever raised; Android stores the
		/// client and calls it.
		/// </summary>
		public virtual void SetWebChromeClient(WebChromeClient client) { }
		public virtual void SetWebViewClient(WebViewClient client) => this.client = client ?? new WebViewClient();
		public virtual void StopLoading() => cts?.Cancel();
		/// <summary>
		/// Zoom calls change nothing here, and ZoomOut always returns true; Android returns false
		/// once the view can zoom out no further.
		/// </summary>
		public virtual void ZoomBy(float zoomFactor) { }
		public virtual bool ZoomOut() => true;
		public virtual string OriginalUrl { get; private set; }
		public virtual int Progress { get; private set; } = 100;
		public virtual WebSettings Settings { get; } = WebSettings.Create();
		public virtual string Url { get; private set; }
		public Task Loading { get; private set; } = Task.CompletedTask;

		void Load(string url, bool push)
		{
			// A javascript: URL is only recorded here and not run, whereas Android executes it in
			// the current page.
			if (url != null && url.StartsWith("javascript:")) { AndroidHost.Record(AndroidHost.Scripts, url.Substring(11)); return; }
			cts?.Cancel();
			var c = cts = new CancellationTokenSource();
			var done = new TaskCompletionSource<bool>();
			Loading = done.Task;
			AndroidHost.Run(async () => { try { await Fetch(url, push, c.Token); } finally { done.TrySetResult(true); } });
		}
		async Task Fetch(string url, bool push, CancellationToken ct)
		{
			OriginalUrl = Url = url;
			Progress = 10;
			client.OnPageStarted(this, url, null);
			for (int hop = 0; hop < 20; hop++)
			{
				HttpResponseMessage resp = null;
				string body = null;
				try
				{
					if (!System.Uri.TryCreate(url, UriKind.Absolute, out var u)) { Fail(url, ClientError.BadUrl, "net::ERR_INVALID_URL"); return; }
					if (u.Scheme == "about") body = "";
					else if (u.IsFile) body = File.Exists(u.LocalPath) ? File.ReadAllText(u.LocalPath) : null;
					else if (u.Scheme != "http" && u.Scheme != "https") { Fail(url, ClientError.UnsupportedScheme, "net::ERR_UNKNOWN_URL_SCHEME"); return; }
					else
					{
						var req = new HttpRequestMessage(HttpMethod.Get, u);
						req.Headers.TryAddWithoutValidation("User-Agent", Settings.UserAgentString);
						var ck = CookieManager.Instance.GetCookie(url);
						if (ck != null) req.Headers.TryAddWithoutValidation("Cookie", ck);
						resp = await http.SendAsync(req, ct);
						if (resp.Headers.TryGetValues("Set-Cookie", out var sc)) foreach (var s in sc) CookieManager.Instance.SetCookie(url, s);
						body = await resp.Content.ReadAsStringAsync(ct);
					}
				}
				catch (System.Exception) when (ct.IsCancellationRequested) { return; }
				catch (System.Exception e)
				{
					var se = e.InnerException as SocketException;
					Fail(url, e is TaskCanceledException ? ClientError.Timeout : se?.SocketErrorCode == SocketError.HostNotFound ? ClientError.HostLookup
						: e.InnerException is System.Security.Authentication.AuthenticationException ? ClientError.Authentication : ClientError.Connect, e.Message);
					return;
				}
				if (ct.IsCancellationRequested) return;
				var code = (int?)resp?.StatusCode ?? (body == null ? 404 : 200);
				if (code >= 300 && code < 400 && resp.Headers.Location != null)
				{
					var next = new System.Uri(new System.Uri(url), resp.Headers.Location).ToString();
					if (client.ShouldOverrideUrlLoading(this, new WebRequest(next))) { Progress = 100; return; }
					Url = url = next;
					client.OnPageStarted(this, url, null);
					continue;
				}
				Content = body ?? "";
				Title = Regex.Match(Content, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline) is var m && m.Success ? System.Net.WebUtility.HtmlDecode(m.Groups[1].Value.Trim()) : url;
				if (code >= 400) client.OnReceivedHttpError(this, new WebRequest(url), new WebResourceResponse(code, resp?.ReasonPhrase ?? "Not Found"));
				if (push) { history.RemoveRange(index + 1, history.Count - index - 1); history.Add(url); index++; }
				else if (index >= 0) history[index] = url;
				NewPage();
				Progress = 100;
				client.OnPageFinished(this, url);
				return;
			}
			Fail(url, ClientError.Unknown, "net::ERR_TOO_MANY_REDIRECTS");
		}
		void Fail(string url, ClientError code, string description)
		{
			Progress = 100;
			Content = null;
			client.OnReceivedError(this, new WebRequest(url), WebResourceError.Of(code, description));
			client.OnPageFinished(this, url);
		}
	}
	public class WebViewClient : Java.Lang.Object
	{
		public WebViewClient() { }
		protected WebViewClient(nint javaReference, Android.Runtime.JniHandleOwnership transfer) { }
		public virtual void OnPageFinished(WebView view, string url) { }
		public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
		public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
		public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) => OnReceivedError(view, error.ErrorCode, error.Description, request.Url.ToString());
		public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }
		public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error) => handler.Cancel();
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
		public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
	}
}
