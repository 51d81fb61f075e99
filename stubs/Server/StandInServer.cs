// Stands in for the reporting server the app connects to: a loopback HTTP server (127.0.0.1 only)
// answering discovery, the portal RPC API, OAuth, images, view pages, a SAML identity provider and
// Windows-integrated sign-in on the data of Store. Usable as a program (Program.cs) or in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn.Server
{
	using StandIn.Server.Model;

	public sealed partial class StandInServer : IDisposable
	{
		HttpListener listener;
		readonly Dictionary<string, RSA> keys = new Dictionary<string, RSA>();
		bool refusedOnce;

		public StandInServer(string dataDir = null, int port = 0)
		{
			Store = new Store(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
			Port = port;
			var s = Store.Settings;
			AuthenticationTypes = s["authenticationTypes"].Select(t => (string)t).ToList();
			SamlUser = (string)s["samlUser"];
			WindowsUser = (string)s["windowsUser"];
			OAuthEnabled = (bool?)s["oauth"] ?? true;
		}

		public Store Store { get; }
		public int Port { get; private set; }
		public Uri BaseUri => new Uri("http://127.0.0.1:" + Port + "/");
		/// <summary>Offered in discovery, in order: Local, Saml, WindowsIntegrated, SiteSaml.</summary>
		public List<string> AuthenticationTypes { get; set; }
		/// <summary>The user the identity provider signs in, and the Windows-integrated user.</summary>
		public string SamlUser { get; set; }
		public string WindowsUser { get; set; }
		public bool OAuthEnabled { get; set; }

		public void Start()
		{
			for (var attempt = 0; ; attempt++)
			{
				var port = Port;
				if (port == 0)
				{
					var probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					port = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
				}
				var l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + port + "/");
				l.Prefixes.Add("http://localhost:" + port + "/");
				try
				{
					l.Start();
				}
				catch (HttpListenerException) when (Port == 0 && attempt < 10)
				{
					l.Close();
					continue;
				}
				listener = l;
				Port = port;
				break;
			}
			Task.Run(Loop);
		}

		public void Stop()
		{
			if (listener != null && listener.IsListening)
				listener.Close();
		}

		public void Dispose() => Stop();

		async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext hc;
				try
				{
					hc = await listener.GetContextAsync();
				}
				catch (Exception) when (!listener.IsListening)
				{
					return;
				}
				catch (HttpListenerException)
				{
					continue;
				}
				_ = Task.Run(() => Handle(hc));
			}
		}

		void Handle(HttpListenerContext hc)
		{
			var c = new Ctx(hc);
			try
			{
				lock (Store)
					Route(c);
			}
			catch (Exception e)
			{
				c.Json(Err(17, e.GetType().Name + ": " + e.Message), 500);
			}
			try
			{
				c.Send();
			}
			catch (Exception)
			{
				// the client went away
			}
		}

		void Route(Ctx c)
		{
			var path = c.Path;
			var m = Regex.Match(path, "^/t/([^/]+)(/.*)$");
			if (m.Success)
			{
				c.SiteHint = m.Groups[1].Value;
				path = m.Groups[2].Value;
			}
			string Setting(string name) => ((string)(Store.Settings[name] is JObject o ? o["url"] : Store.Settings[name]) ?? "").Split('?')[0];
			if (path.StartsWith("/vizportal/api/web/v1/", StringComparison.Ordinal) && c.Method == "POST")
				Rpc(c, path.Substring("/vizportal/api/web/v1/".Length).Trim('/'));
			else if (path == "/manual/auth")
				Discovery(c);
			else if (path == "/oauth2/v1/token" && c.Method == "POST")
				OAuthToken(c);
			else if (path == "/oauth2/v1/revoke" && c.Method == "POST")
				OAuthRevoke(c);
			else if (path.StartsWith("/vizql/sheetimage/", StringComparison.Ordinal))
				SheetImage(c, path.Substring("/vizql/sheetimage/".Length));
			else if ((m = Regex.Match(path, "^/thumb/(views|workbooks)/([0-9]+)$")).Success)
				Picture(c, Store.Find(Principal(c)?.Site, m.Groups[1].Value == "views" ? "view" : "workbook", int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)), 200, 150);
			else if ((m = Regex.Match(path, "^/snapshots/([0-9]+)(_thumb)?\\.png$")).Success)
				Snapshot(c, int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), m.Groups[2].Success);
			else if ((m = Regex.Match(path, "^/userimages/([0-9]+)$")).Success)
				UserImage(c, int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture));
			else if (path.StartsWith("/views/", StringComparison.Ordinal) || path.StartsWith("/authoring/", StringComparison.Ordinal))
				ViewPage(c, path.Substring(path.IndexOf('/', 1) + 1));
			else if (path == Setting("loginUrl") || path == "/vizportal/api/saml" || path == Setting("siteSamlUrl"))
				c.Redirect("/idp/sso" + c.QueryString);
			else if (path == "/idp/sso")
				IdentityProvider(c);
			else if (path == "/idp/metadata")
				c.Xml(new XElement("EntityDescriptor", new XAttribute("entityID", EntityId(c))));
			else if (path == "/auth/saml_success")
				SamlSuccess(c);
			else if (path == "/auth/saml_failure")
				c.Html("Sign-in refused", "The identity provider refused the sign-in.", 401);
			else if (path == Setting("kerberosLoginUrl") && c.Method == "POST")
				WindowsLogin(c);
			else if (path == Setting("logoutUrl"))
			{
				Store.Sessions.Remove(c.Cookie("workgroup_session_id") ?? "");
				c.Html("Signed out", "You are signed out.");
			}
			else if (!OfflineViz(c, path))
				c.Json(Err(404, "No such resource: " + path), 404);
		}

		static JObject Result(JObject result) => new JObject { ["result"] = result };

		static JObject Err(int code, string message) => Result(new JObject { ["errors"] = new JArray(new JObject { ["code"] = code, ["message"] = message }) });

		/// <summary>The signed-in session: the workgroup_session_id cookie, else an OAuth access token
		/// (bearer header or seldavex_access_token cookie) that has not expired.</summary>
		Session Principal(Ctx c)
		{
			if (Store.Sessions.TryGetValue(c.Cookie("workgroup_session_id") ?? "", out var s))
				return s;
			var auth = c.Header("Authorization");
			var access = auth != null && auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : c.Cookie("seldavex_access_token");
			return Store.Tokens.FirstOrDefault(t => t.Access == access && t.Expires > DateTime.UtcNow)?.Session;
		}

		string EntityId(Ctx c) => c.Root + Store.Settings["samlEntityId"];

		void Discovery(Ctx c)
		{
			var s = Store.Settings;
			XElement Method(string name, string setting) => (string)s[setting] == null ? null
				: new XElement(name, new XElement("url", (string)s[setting]), new XElement("useSsl", false));
			var v = (JObject)s["version"];
			var siteSaml = s["siteSamlUrl"] as JObject;
			c.Xml(new XElement("authInfo",
				new XElement("serverMethods", Method("loginUrl", "loginUrl"), Method("kerberosLoginUrl", "kerberosLoginUrl"), Method("logoutUrl", "logoutUrl")),
				new XElement("httpPort", Port), new XElement("sslEnabled", false), new XElement("sslPort", 443),
				new XElement("multipleSitesEnabled", (bool?)s["multipleSitesEnabled"] ?? true), new XElement("needsCredentials", (bool?)s["needsCredentials"] ?? true),
				new XElement("authenticationTypes", AuthenticationTypes.Select(t => new XElement("authenticationType", t))),
				new XElement("version", v.Properties().Select(p => new XElement(p.Name, (string)p.Value))),
				siteSaml == null ? null : new XElement("siteSamlAuthentication", new XElement("siteSamlUrl",
					new XElement("url", (string)siteSaml["url"]), new XElement("siteIdentifier", (string)siteSaml["siteIdentifier"])))));
		}

		/// <summary>The site named by the first target_site that names one (by URL name or display name).</summary>
		Site TargetSite(Ctx c) => c.QueryAll("target_site").Select(Store.SiteOf).FirstOrDefault(x => x != null);

		/// <summary>The stand-in identity provider: signs in SamlUser (or ?user=) at once, setting the
		/// session cookie on its redirect to /auth/saml_success, or redirects to /auth/saml_failure (every other time).</summary>
		void IdentityProvider(Ctx c)
		{
			var user = Store.UserNamed(c.QueryAll("user").FirstOrDefault() ?? SamlUser);
			var site = TargetSite(c);
			if (user == null || user.Refused || (site != null && !user.In(site)))
			{
				// After a refusal the app clears its cookies and comes back: a real IdP then waits on its sign-in page.
				if (refusedOnce = !refusedOnce)
					c.Redirect("/auth/saml_failure?reason=" + (user == null ? "unknown_user" : "refused"));
				else
					c.Html("Sign in", "Sign in to the identity provider.");
				return;
			}
			var session = Store.NewSession(user, site ?? Store.SiteOf(user.Sites[0]));
			// Unlike a SAML identity provider, which passes a signed assertion to the service
			// provider, this stub creates the server's session itself and sets its cookies on the
			// redirect, so no assertion is ever built or checked.
			SetSessionCookies(c, session);
			c.Redirect("/auth/saml_success" + (site != null ? "?target_site=" + Uri.EscapeDataString(site.UrlName) : ""));
		}

		void SamlSuccess(Ctx c)
		{
			var s = Store.Sessions.TryGetValue(c.Cookie("workgroup_session_id") ?? "", out var found) ? found : null;
			if (s == null)
			{
				c.Xml(new XElement("loginResult"), 401);
				return;
			}
			var site = TargetSite(c);
			if (site != null && s.User.In(site))
				s.Site = site;
			c.Xml(site == null && s.User.Sites.Count > 1 ? SiteList(s.User) : UserXml(c, s));
		}

		void WindowsLogin(Ctx c)
		{
			// No Negotiate or Kerberos exchange takes place here. No Authorization header is read,
			// and any POST to the kerberosLoginUrl path signs in WindowsUser. Windows-integrated
			// sign-in over HTTP instead authenticates the caller through a WWW-Authenticate and
			// Authorization handshake.
			var user = Store.UserNamed(WindowsUser);
			var site = TargetSite(c);
			if (user == null || user.Refused || (site != null && !user.In(site)))
			{
				c.Xml(new XElement("loginResult"), 401);
				return;
			}
			if (site == null && user.Sites.Count > 1)
			{
				c.Xml(SiteList(user));
				return;
			}
			var s = Store.NewSession(user, site ?? Store.SiteOf(user.Sites[0]));
			SetSessionCookies(c, s);
			c.Xml(UserXml(c, s));
		}

		XElement SiteList(User user) => new XElement("loginResult", new XElement("siteList",
			user.Sites.Select(Store.SiteOf).Select(x => new XElement("site", new XElement("identifier", x.UrlName), new XElement("name", x.Name)))));

		XElement UserXml(Ctx c, Session s) => new XElement("loginResult", new XElement("user",
			new XElement("username", s.User.Username), new XElement("id", s.User.Id), new XElement("displayName", s.User.DisplayName),
			new XElement("sitePrefix", s.Site.UrlName.Length == 0 ? "" : "/t/" + s.Site.UrlName), new XElement("siteNameSpace", s.Site.UrlName),
			new XElement("siteDisplayName", s.Site.Name), new XElement("userImageUrl", c.Root + Store.ImageUrl(s.User)), new XElement("authenticityToken", s.Xsrf)));

		static void SetSessionCookies(Ctx c, Session s)
		{
			c.SetCookie("workgroup_session_id", s.Id, true);
			c.SetCookie("XSRF-TOKEN", s.Xsrf, false);
		}

		void OAuthToken(Ctx c)
		{
			if (!OAuthEnabled)
			{
				c.Json(new JObject { ["error"] = "disabled" }, 404);
				return;
			}
			var f = c.Form();
			Session from = null;
			Token old = null;
			switch (f.GetValueOrDefault("grant_type"))
			{
				case "session":
					Store.Sessions.TryGetValue(f.GetValueOrDefault("session_id") ?? c.Cookie("workgroup_session_id") ?? "", out from);
					break;
				case "refresh_token":
					old = Store.Tokens.FirstOrDefault(t => t.Refresh == f.GetValueOrDefault("refresh_token") && t.ClientId == f.GetValueOrDefault("client_id"));
					if (old == null)
					{
						c.Json(new JObject { ["error"] = "invalid_refresh_token" }, 400);
						return;
					}
					var site = f.ContainsKey("site_namespace") ? Store.SiteOf(f["site_namespace"]) : old.Session.Site;
					if (site == null || !old.Session.User.In(site))
					{
						c.Json(new JObject { ["error"] = "token_disabled_site" }, 400);
						return;
					}
					from = new Session { User = old.Session.User, Site = site };
					Store.Tokens.Remove(old);
					break;
				default:
					c.Json(new JObject { ["error"] = "invalid_grant_type" }, 400);
					return;
			}
			if (from == null || string.IsNullOrEmpty(f.GetValueOrDefault("client_id")))
			{
				c.Json(new JObject { ["error"] = "invalid_request" }, 400);
				return;
			}
			var seconds = (int?)Store.Settings["accessTokenSeconds"] ?? 3600;
			var token = new Token { Access = Store.NewId(), Refresh = Store.NewId(), Xsrf = Store.NewId(), ClientId = f["client_id"],
				DeviceId = f.GetValueOrDefault("device_id") ?? old?.DeviceId, DeviceName = f.GetValueOrDefault("device_name") ?? old?.DeviceName,
				Session = new Session { User = from.User, Site = from.Site }, Expires = DateTime.UtcNow.AddSeconds(seconds) };
			token.Session.Xsrf = token.Xsrf;
			Store.Tokens.Add(token);
			c.Json(new JObject { ["access_token"] = token.Access, ["refresh_token"] = token.Refresh, ["token_type"] = "Bearer", ["xsrf_token"] = token.Xsrf, ["expires_in"] = seconds });
		}

		void OAuthRevoke(Ctx c)
		{
			var t = c.Form().GetValueOrDefault("token");
			Store.Tokens.RemoveAll(x => x.Refresh == t || x.Access == t);
			c.Json(new JObject());
		}

		void SheetImage(Ctx c, string id)
		{
			var s = Principal(c);
			if (s == null)
			{
				c.Json(Err(16, "Not signed in"), 401);
				return;
			}
			var view = int.TryParse(id, NumberStyles.None, CultureInfo.InvariantCulture, out var n) ? Store.Find(s.Site, "view", n) : null;
			if (view == null)
			{
				c.Json(Err(242000, "The sheet is inaccessible."), 403);
				return;
			}
			var modified = view.UpdatedAt.AddTicks(-(view.UpdatedAt.Ticks % TimeSpan.TicksPerSecond));
			c.Headers["Last-Modified"] = modified.ToString("R", CultureInfo.InvariantCulture);
			var since = c.Header("If-Modified-Since");
			if (since != null && DateTime.TryParse(since, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) && d >= modified)
			{
				c.Bytes(null, null, 304);
				return;
			}
			int Arg(string name, int fallback) => (int)Math.Round(double.TryParse(c.QueryAll(name).FirstOrDefault(), NumberStyles.Float, CultureInfo.InvariantCulture, out var x) ? x : fallback);
			var ratio = Math.Max(1, Arg(":pixelratio", 1));
			c.Headers["Cache-Control"] = "max-age=" + Arg("maxAge", 240) * 60;
			Picture(c, view, Arg("w", 320) * ratio, Arg("h", 480) * ratio);
		}

		void Picture(Ctx c, Item item, int w, int h)
		{
			if (Principal(c) == null)
				c.Json(Err(16, "Not signed in"), 401);
			else if (item == null)
				c.Json(Err(404, "No such item"), 404);
			else
				c.Bytes(Images.Chart(Math.Clamp(w, 1, 2048), Math.Clamp(h, 1, 2048), item.Id), "image/png");
		}

		void Snapshot(Ctx c, int id, bool thumb)
		{
			var comment = Store.Comments.FirstOrDefault(x => x.Id == id && x.Snapshot);
			if (Principal(c) == null)
				c.Json(Err(16, "Not signed in"), 401);
			else if (comment == null)
				c.Json(Err(404, "No such snapshot"), 404);
			else
				c.Bytes(Images.Chart(thumb ? 160 : 640, thumb ? 120 : 480, comment.On.Id + comment.Id), "image/png");
		}

		void UserImage(Ctx c, int id)
		{
			if (Store.Users.Any(u => u.Id == id))
				c.Bytes(Images.Avatar(id), "image/jpeg");
			else
				c.Json(Err(404, "No such user"), 404);
		}

		void ViewPage(Ctx c, string path)
		{
			var parts = path.Split('/');
			var site = Store.SiteOf(c.SiteHint ?? "");
			var view = parts.Length >= 2 ? Store.Views.FirstOrDefault(v => v.Site == site && string.Equals(v.Path, parts[0] + "/" + parts[1], StringComparison.OrdinalIgnoreCase)) : null;
			if (view == null)
			{
				c.Html("Not found", "There is no view " + path + ".", 404);
				return;
			}
			var who = Principal(c)?.User;
			if (who == null)
				c.Redirect("/auth/signin?path=" + Uri.EscapeDataString(c.Path));
			else if (parts.Length > 2 && parts[2] == "data")
				c.Html(view.Name + " data", "Underlying data of " + view.Name, 200, "<a href=\"data.csv?download=true\">Download</a>");
			else
				c.Html(view.Name, view.Workbook.Name + " / " + view.Name + " (" + view.Project.Name + ", " + view.Owner.DisplayName + "); signed in as " + who.DisplayName,
					200, "<img src=\"" + (site.UrlName.Length == 0 ? "" : "/t/" + site.UrlName) + "/thumb/views/" + view.Id + "\" alt=\"" + WebUtility.HtmlEncode(view.Name) + "\">"
					+ "<script>" + PageScript.Replace("NAME", JsonConvert.SerializeObject(view.Name)).Replace("PATH", view.Path).Replace("OWNER", who == view.Owner ? "true" : "false")
						.Replace("VIEWS", JsonConvert.SerializeObject(view.Workbook.Views.ToDictionary(v => v.Path, v => v.Name))) + "</script>");
		}

		// The viz page's own script: its config, the command executor that answers the app's toolbar requests,
		// the in-page sheet switch (a view of the same workbook is shown without a reload, as a viz page does; another one is loaded)
		// and authoring launch, and the "completed" message once rendered.
		const string PageScript = @"var tsConfig = { current_sheet_name: NAME, current_sheet_type: 'worksheet', allow_authoring: OWNER, previewMode: false, isPublic: false };
var seldavex = { ApiCommandExecutor: { state: { canUndo: false, canRedo: false, isPaused: false, canRefreshData: true, canShowShare: true, canShowCustomViews: true,
    canShowDownload: true, canShowDataAlert: true, canShowSubscribe: true, canShowPerformance: true },
  installResponderOverride: function (f) { this.respond = f; },
  execute: function (name) {
    if (name === 'api.ToggleUpdates') this.state.isPaused = !this.state.isPaused;
    if (this.respond) this.respond({ get_name: function () { return name; } }, JSON.stringify({ 'api.commandResult': 'api.success', 'api.commandData': this.state }));
  } } };
var views = VIEWS;
function completed() { setTimeout(function () { window.postMessage('seldavex.completed', '*'); }, 500); }
var tab = { SessionServerCommands: { switchToViz: function (p) {
    var url = location.href.replace(/\/views\/[^?]*/, '/views/' + p);
    if (!views.hasOwnProperty(p)) { location.href = url; return; }
    tsConfig.current_sheet_name = document.title = views[p];
    history.replaceState(null, views[p], url);
    completed();
  } },
  AckbarEventsHelper: { get: function () { return { add_newLayoutId: function () { }, onAuthoringLaunchRequested: function () { window.open('/authoring/PATH'); } }; } } };
completed();";

		/// <summary>One request and its reply, sent by Send.</summary>
		sealed class Ctx
		{
			readonly HttpListenerContext hc;
			readonly List<string> cookies = new List<string>();
			int status = 200;
			byte[] body;
			string type;
			string form;

			public Ctx(HttpListenerContext hc)
			{
				this.hc = hc;
				var raw = hc.Request.RawUrl ?? "/";
				var q = raw.IndexOf('?');
				Path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q));
				QueryString = q < 0 ? "" : raw.Substring(q);
				using (var r = new StreamReader(hc.Request.InputStream, Encoding.UTF8))
					Body = r.ReadToEnd();
			}

			public string Path, QueryString, Body, SiteHint;
			public readonly WebHeaderCollection Headers = new WebHeaderCollection();
			public string Method => hc.Request.HttpMethod;
			public string Root => "http://" + hc.Request.UserHostName;

			public string Header(string name) => hc.Request.Headers[name];

			public IEnumerable<string> QueryAll(string name) => Pairs(QueryString.TrimStart('?'), '&').Where(p => p.Key == name).Select(p => p.Value);

			public string Cookie(string name) => Pairs(string.Join(";", hc.Request.Headers.GetValues("Cookie") ?? new string[0]), ';', ',')
				.Where(p => p.Key == name).Select(p => p.Value).LastOrDefault();

			public Dictionary<string, string> Form() => Pairs(Body, '&').GroupBy(p => p.Key).ToDictionary(g => g.Key, g => g.First().Value);

			static IEnumerable<KeyValuePair<string, string>> Pairs(string s, params char[] separators) =>
				s.Split(separators, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim().Split(new[] { '=' }, 2))
					.Select(kv => new KeyValuePair<string, string>(Unescape(kv[0]), kv.Length > 1 ? Unescape(kv[1]) : ""));

			static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

			public void SetCookie(string name, string value, bool httpOnly) => cookies.Add(name + "=" + value + "; Path=/" + (httpOnly ? "; HttpOnly" : ""));

			public void Json(JToken json, int st = 200) => Bytes(json == null ? new byte[0] : Encoding.UTF8.GetBytes(json.ToString(Formatting.None)), "application/json; charset=utf-8", st);

			public void Xml(XElement xml, int st = 200) => Bytes(Encoding.UTF8.GetBytes(xml.ToString(SaveOptions.DisableFormatting)), "application/xml; charset=utf-8", st);

			public void Html(string title, string text, int st = 200, string extra = "") => Bytes(Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>"
				+ WebUtility.HtmlEncode(title) + "</title></head><body><h1>" + WebUtility.HtmlEncode(title) + "</h1><p>" + WebUtility.HtmlEncode(text) + "</p>" + extra + "</body></html>"), "text/html; charset=utf-8", st);

			public void Redirect(string location)
			{
				Headers["Location"] = location;
				Bytes(new byte[0], null, 302);
			}

			public void Bytes(byte[] data, string contentType, int st = 200)
			{
				body = data;
				type = contentType;
				status = st;
			}

			public void Send()
			{
				var res = hc.Response;
				res.StatusCode = status;
				res.Headers["X-Seldavex"] = "Seldavex Server";
				foreach (string h in Headers)
					res.Headers[h] = Headers[h];
				foreach (var cookie in cookies)
					res.Headers.Add("Set-Cookie", cookie);
				if (type != null)
					res.ContentType = type;
				if (body != null && status != 304)
				{
					res.ContentLength64 = body.Length;
					res.OutputStream.Write(body, 0, body.Length);
				}
				res.Close();
			}
		}
	}
}
