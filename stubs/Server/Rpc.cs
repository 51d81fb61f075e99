// Stands in for the reporting server's portal API: POST /vizportal/api/web/v1/{method} with
// {"method":M,"params":{...}}, answered as {"result":{...}} (errors as result.errors[{code,message}]).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandIn.Server
{
	using StandIn.Server.Model;

	public sealed partial class StandInServer
	{
		/// <summary>The portal calls received, in order: the method and its params as compact JSON.</summary>
		public List<string> Calls { get; } = new List<string>();

		void Rpc(Ctx c, string method)
		{
			var p = (Query.Parse(c.Body) as JObject)?["params"] as JObject ?? new JObject();
			Calls.Add(method + " " + p.ToString(Newtonsoft.Json.Formatting.None));
			switch (method)
			{
				case "generatePublicKey":
					var rsa = RSA.Create(2048);
					var kp = rsa.ExportParameters(false);
					var keyId = Store.NewId();
					keys[keyId] = rsa;
					c.Json(Result(new JObject { ["keyId"] = keyId, ["key"] = new JObject { ["n"] = Convert.ToHexStringLower(kp.Modulus), ["e"] = Convert.ToHexStringLower(kp.Exponent) } }));
					return;
				case "login":
					Login(c, p);
					return;
				case "getServerSettingsUnauthenticated":
					var saml = AuthenticationTypes.Any(t => t.IndexOf("saml", StringComparison.OrdinalIgnoreCase) >= 0);
					c.Json(Result(new JObject { ["samlServiceEntityId"] = saml ? EntityId(c) : null }));
					return;
				case "getSiteSamlLoginInfo":
					var who = Store.UserNamed((string)p["username"]);
					var samlSite = who?.Sites.Select(Store.SiteOf).FirstOrDefault(x => x.SamlAuthSettings != null);
					c.Json(Result(samlSite == null ? new JObject { ["embeddedAuth"] = false } : new JObject { ["embeddedAuth"] = false, ["authSettings"] = samlSite.SamlAuthSettings,
						["urlNamespace"] = samlSite.UrlName, ["siteName"] = samlSite.Name, ["siteLuid"] = new Guid(samlSite.Id, 0, 0, new byte[8]).ToString() }));
					return;
				case "logout":
					Store.Sessions.Remove(c.Cookie("workgroup_session_id") ?? "");
					c.Json(Result(new JObject()));
					return;
			}
			var s = Principal(c);
			if (s == null)
			{
				c.Json(Err(4, "Not signed in."), 401);
				return;
			}
			var u = s.User;
			Func<Item, string, object[]> values = (i, f) => Values(i, f, u);
			JObject r;
			List<Item> slice;
			switch (method)
			{
				case "getSessionInfo":
					SessionReply(c, s);
					return;
				case "switchSite":
					var site = Store.SiteOf((string)p["urlName"] ?? "");
					if (site == null || !u.In(site))
						c.Json(Err(4, "The user is not a user of that site."));
					else
						SessionReply(c, Store.NewSession(u, site));
					return;
				case "getSiteNamesAcrossAllPods":
					var sites = Query.Order(u.Sites.Select(Store.SiteOf), p["order"], (x, f) => new object[] { f == "urlName" ? x.UrlName : x.Name }, ("name", true));
					r = Query.Page(sites, p["page"], out var siteSlice);
					r["siteNames"] = new JArray(siteSlice.Select(x => new JObject { ["id"] = Str(x.Id), ["urlName"] = x.UrlName, ["name"] = x.Name }));
					break;
				case "enrollDevice":
					s.Device = p;
					r = (JObject)Store.Settings["enrollDevice"].DeepClone();
					break;
				case "getWorkbooks":
				case "getViews":
					var views = method == "getViews";
					var items = Query.Where((views ? Store.Views : Store.Workbooks).Where(i => i.Site == s.Site), p["filter"], values, Text);
					var byWorkbook = views && p["filter"]?.ToString().IndexOf("\"workbookId\"", StringComparison.OrdinalIgnoreCase) >= 0;
					r = Query.Page(Query.Order(items, p["order"], values, (byWorkbook ? "index" : "name", true), ("id", true)), p["page"], out slice);
					if (views)
					{
						r["views"] = new JArray(slice.Select(Store.ViewJson));
						var parents = slice.Select(v => v.Workbook).Distinct().ToList();
						r["workbooks"] = new JArray(parents.Select(w => new JObject { ["id"] = Str(w.Id), ["ownerId"] = Str(w.Owner.Id), ["projectId"] = Str(w.Project.Id) }));
						Store.AddReferences(r, parents);
					}
					else
					{
						r["workbooks"] = new JArray(slice.Select(Store.WorkbookJson));
						Store.AddReferences(r, slice);
					}
					break;
				case "getUsers":
					Func<User, string, object[]> uv = (x, f) => f == "username" ? new object[] { x.Username } : f == "displayName" || f == "name" ? new object[] { x.DisplayName } : f == "id" ? new object[] { x.Id } : null;
					var users = Query.Where(Store.Users.Where(x => x.In(s.Site)), p["filter"], uv, x => new[] { x.Username, x.DisplayName });
					r = Query.Page(Query.Order(users, p["order"], uv, ("username", true)), p["page"], out var userSlice);
					r["users"] = new JArray(userSlice.Select(x => Store.UserJson(x, true)));
					break;
				case "getDetailedRecents":
					r = Recents(s, p, values);
					break;
				case "getFavorites":
					r = Query.Page(Store.Favorites.Where(m => m.User == u && m.Item.Site == s.Site), p["page"], out var favorites);
					r["favorites"] = new JArray(favorites.Select(m => new JObject { ["objectId"] = m.Item.Id, ["objectType"] = m.Item.Type }));
					break;
				case "addFavorite":
				case "removeFavorite":
				case "markRecentlyViewed":
					var item = Store.Find(s.Site, (string)p["objectType"], int.TryParse((string)p["objectId"], NumberStyles.None, CultureInfo.InvariantCulture, out var id) ? id : 0);
					if (item == null)
					{
						c.Json(Err(17, "There is no such " + p["objectType"] + "."));
						return;
					}
					var marks = method == "markRecentlyViewed" ? Store.Recents : Store.Favorites;
					var existing = marks.FirstOrDefault(m => m.User == u && m.Item == item);
					if (method == "removeFavorite" || method == "markRecentlyViewed")
						marks.Remove(existing);
					if (method == "markRecentlyViewed" || (method == "addFavorite" && existing == null))
						marks.Add(new Mark { User = u, Item = item, At = Now() });
					r = new JObject();
					break;
				case "getViewByPath":
					var view = Store.Views.FirstOrDefault(v => v.Site == s.Site && string.Equals(v.Path, ((string)p["path"] ?? "").Trim('/'), StringComparison.OrdinalIgnoreCase));
					if (view == null)
					{
						c.Json(Err(17, "There is no view " + p["path"] + "."), 404);
						return;
					}
					r = Store.ViewJson(view);
					r["description"] = "";
					break;
				case "newGetComments":
				case "newCreateComment":
				case "newDeleteComment":
					Comments(c, s, p, method);
					return;
				default:
					c.Json(Err(404, "No such method: " + method), 404);
					return;
			}
			c.Json(Result(r));
		}

		void Login(Ctx c, JObject p)
		{
			var user = Store.UserNamed((string)p["username"]);
			string password = null;
			if (keys.TryGetValue((string)p["keyId"] ?? "", out var rsa))
				try
				{
					var cipher = Convert.FromHexString(((string)p["encryptedPassword"] ?? "").PadLeft(rsa.KeySize / 4, '0'));
					password = Encoding.UTF8.GetString(rsa.Decrypt(cipher, RSAEncryptionPadding.Pkcs1));
				}
				catch (Exception e) when (e is CryptographicException || e is FormatException)
				{
				}
			if (user == null || user.Refused || user.Password == null || password != user.Password)
			{
				c.Json(Err(16, "Sign-in failed: unknown user name or wrong password."), 401);
				return;
			}
			var hint = Store.SiteOf(c.SiteHint);
			SessionReply(c, Store.NewSession(user, user.In(hint) ? hint : Store.SiteOf(user.Sites[0])));
		}

		void SessionReply(Ctx c, Session s)
		{
			if (s.Id != null)
				SetSessionCookies(c, s);
			c.Json(Result(new JObject
			{
				["server"] = new JObject { ["version"] = Store.Settings["version"].DeepClone() },
				["site"] = new JObject { ["id"] = Str(s.Site.Id), ["name"] = s.Site.Name, ["urlName"] = s.Site.UrlName },
				["user"] = new JObject { ["id"] = Str(s.User.Id), ["displayName"] = s.User.DisplayName, ["username"] = s.User.Username,
					["numberOfSites"] = s.User.Sites.Count, ["userImageUrl"] = Store.ImageUrl(s.User) }
			}));
		}

		object[] Values(Item i, string f, User u)
		{
			var w = i.Workbook ?? i;
			switch (f?.ToLowerInvariant())
			{
				case "name": case "caption": case "sheetname": case "title": return new object[] { i.Name };
				case "tags": case "tag": return i.Tags;
				case "owner": case "group": return new object[] { i.Owner.Id, i.Owner.DisplayName, i.Owner.Username };
				case "ownerid": return new object[] { i.Owner.Id };
				case "ownername": return new object[] { i.Owner.DisplayName };
				case "project": return new object[] { i.Project.Id, i.Project.Name };
				case "projectid": return new object[] { i.Project.Id };
				case "projectname": return new object[] { i.Project.Name };
				case "workbookid": case "workbook": case "parentworkbook": return new object[] { w.Id, w.Name };
				case "id": return new object[] { i.Id };
				case "index": case "sheetindexinworkbook": return new object[] { i.Index };
				case "updatedat": case "modified": return new object[] { i.UpdatedAt };
				case "createdat": case "datepublished": return new object[] { i.CreatedAt };
				case "type": case "objecttype": case "sheetitemtype": return new object[] { i.Type };
				case "isfavorite": return new object[] { Store.Favorites.Any(m => m.User == u && m.Item == i) };
				case "isrecent": return new object[] { Store.Recents.Any(m => m.User == u && m.Item == i) };
				case "lastaccessedat": case "lastviewedtime": case "accesseddate":
					return new object[] { Store.Recents.Where(m => m.User == u && m.Item == i).Select(m => m.At).DefaultIfEmpty(DateTime.MinValue).Max() };
				default: return null;
			}
		}

		static IEnumerable<string> Text(Item i) => new[] { i.Name, i.Workbook?.Name, i.Owner.DisplayName, i.Owner.Username, i.Project.Name }.Concat(i.Tags);

		JObject Recents(Session s, JObject p, Func<Item, string, object[]> values)
		{
			var types = (p["objectTypes"] as JArray)?.Select(t => (string)t).ToList() ?? new List<string> { "workbook", "view" };
			Func<Mark, string, object[]> mv = (m, f) => f == "lastAccessedAt" || f == "lastViewedTime" || f == "accessedDate" ? new object[] { m.At } : values(m.Item, f);
			var marks = Query.Where(Store.Recents.Where(m => m.User == s.User && m.Item.Site == s.Site && types.Contains(m.Item.Type)), p["filter"], mv, m => Text(m.Item));
			var list = Query.Order(marks, p["order"], mv, ("lastAccessedAt", false)).ToList();
			var views = list.Where(m => m.Item.Type == "view").Select(m => m.Item).ToList();
			var workbooks = list.Where(m => m.Item.Type == "workbook").Select(m => m.Item).Concat(views.Select(v => v.Workbook)).Distinct().ToList();
			var r = new JObject
			{
				["totalCount"] = list.Count, ["moreItems"] = false,
				["recents"] = new JArray(list.Select(m => new JObject { ["objectType"] = m.Item.Type, ["objectId"] = Str(m.Item.Id), ["lastAccessedAt"] = Store.Iso(m.At) })),
				["views"] = new JArray(views.Select(Store.ViewJson)), ["workbooks"] = new JArray(workbooks.Select(Store.WorkbookJson))
			};
			Store.AddReferences(r, workbooks);
			return r;
		}

		/// <summary>A refused listing answers 200 with the error (the client maps it); a refused
		/// create or delete answers 403 or 404, since the client reads no error there.</summary>
		void Comments(Ctx c, Session s, JObject p, string method)
		{
			var listing = method == "newGetComments";
			if (!((bool?)Store.Settings["enrollDevice"]["commentingAllowed"] ?? true))
			{
				c.Json(Err(220010, "Commenting is not allowed."), listing ? 200 : 403);
				return;
			}
			if (method == "newDeleteComment")
			{
				var old = Store.Comments.FirstOrDefault(x => x.Id == ((int?)p["commentId"] ?? 0) && x.On.Site == s.Site);
				if (old == null)
					c.Json(Err(17, "There is no such comment."), 404);
				else if (old.Author != s.User && !s.User.Admin)
					c.Json(Err(220010, "Only its author or an administrator can delete a comment."), 403);
				else
				{
					Store.Comments.Remove(old);
					c.Json(Result(new JObject()));
				}
				return;
			}
			var on = Store.Find(s.Site, (string)p["commentableType"] ?? "view", (int?)p["commentableId"] ?? 0);
			if (on == null)
			{
				c.Json(Err(17, "There is no such item to comment on."), listing ? 200 : 404);
				return;
			}
			if (!listing)
			{
				var text = (string)p["text"];
				if (string.IsNullOrWhiteSpace(text))
				{
					c.Json(Err(17, "A comment needs text."), 400);
					return;
				}
				var comment = new Comment { Id = Store.Comments.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1, On = on, Author = s.User, CreatedAt = Now(), Text = text };
				Store.Comments.Add(comment);
				c.Json(Result(Store.CommentJson(comment)));
				return;
			}
			// Every comparison clause (its field name is the client's business) is one on createdAt.
			var found = Query.Where(Store.Comments.Where(x => x.On == on), p["filter"], (x, f) => f == "id" ? new object[] { x.Id } : new object[] { x.CreatedAt }, x => new[] { x.Text });
			var r = Query.Page(found.OrderByDescending(x => x.CreatedAt).ThenByDescending(x => x.Id), p["page"], out var slice);
			r["comments"] = new JArray(slice.Select(Store.CommentJson));
			r["users"] = new JArray(slice.Select(x => x.Author).Distinct().Select(x => Store.UserJson(x)));
			r["canUserDeleteAllComments"] = s.User.Admin;
			c.Json(Result(r));
		}

		static DateTime Now()
		{
			var now = DateTime.UtcNow;
			return new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
		}

		static string Str(int i) => i.ToString(CultureInfo.InvariantCulture);
	}
}
