// Stands in for the reporting server's repository: sites, users, projects, workbooks, views,
// favorites, recents, comments, sessions and OAuth tokens, loaded from data/ and kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandIn.Server.Model
{
	public sealed class Site { public int Id; public string UrlName, Name, SamlAuthSettings; }

	public sealed class User
	{
		public int Id; public string Username, Password, DisplayName; public List<string> Sites = new List<string>(); public bool Admin, Refused;
		public bool In(Site site) => site != null && Sites.Contains(site.UrlName);
	}

	public sealed class Project { public int Id; public Site Site; public string Name; }

	/// <summary>A workbook (Type "workbook", Views filled) or a view (Type "view", Workbook set).</summary>
	public sealed class Item
	{
		public string Type, Name, Url, Path; public int Id, Index; public Site Site; public Project Project; public User Owner;
		public string[] Tags; public DateTime CreatedAt, UpdatedAt; public bool DisplayTabs = true; public Item Workbook; public List<Item> Views = new List<Item>();
	}

	public sealed class Mark { public User User; public Item Item; public DateTime At; }

	public sealed class Comment { public int Id; public Item On; public User Author; public DateTime CreatedAt; public string Text; public bool Snapshot; }

	public sealed class Session { public string Id, Xsrf; public User User; public Site Site; public JObject Device; }

	public sealed class Token { public string Access, Refresh, Xsrf, ClientId, DeviceId, DeviceName; public Session Session; public DateTime Expires; }
}

namespace StandIn.Server
{
	using StandIn.Server.Model;

	/// <summary>The server's state; requests are answered under lock (store), so readers on other threads lock it too.</summary>
	public sealed class Store
	{
		public JObject Settings;
		public List<Site> Sites = new List<Site>();
		public List<User> Users = new List<User>();
		public List<Project> Projects = new List<Project>();
		public List<Item> Workbooks = new List<Item>();
		public List<Item> Views = new List<Item>();
		public List<Mark> Favorites = new List<Mark>();
		public List<Mark> Recents = new List<Mark>();
		public List<Comment> Comments = new List<Comment>();
		public Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
		public List<Token> Tokens = new List<Token>();

		public Store(string dataDir)
		{
			Settings = (JObject)Query.Parse(File.ReadAllText(System.IO.Path.Combine(dataDir, "settings.json")));
			var c = (JObject)Query.Parse(File.ReadAllText(System.IO.Path.Combine(dataDir, "content.json")));
			foreach (var s in c["sites"])
				Sites.Add(new Site { Id = (int)s["id"], UrlName = (string)s["urlName"], Name = (string)s["name"], SamlAuthSettings = (string)s["samlAuthSettings"] });
			foreach (var u in c["users"])
				Users.Add(new User { Id = (int)u["id"], Username = (string)u["username"], Password = (string)u["password"], DisplayName = (string)u["displayName"],
					Sites = u["sites"].Select(x => (string)x).ToList(), Admin = (bool?)u["admin"] ?? false, Refused = (bool?)u["refused"] ?? false });
			foreach (var p in c["projects"])
				Projects.Add(new Project { Id = (int)p["id"], Site = SiteOf((string)p["site"]), Name = (string)p["name"] });
			foreach (var w in c["workbooks"])
			{
				var wb = new Item { Type = "workbook", Id = (int)w["id"], Name = (string)w["name"], Site = SiteOf((string)w["site"]), Project = Projects.First(p => p.Id == (int)w["project"]),
					Owner = UserNamed((string)w["owner"]), Tags = w["tags"].Select(t => (string)t).ToArray(), CreatedAt = Date(w["createdAt"]), UpdatedAt = Date(w["updatedAt"]), DisplayTabs = (bool?)w["displayTabs"] ?? true };
				wb.Url = wb.Path = UrlPart(wb.Name);
				var names = w["views"]?.Select(v => (string)v).ToList()
					?? Enumerable.Range(1, (int)w["viewCount"]).Select(i => string.Format(CultureInfo.InvariantCulture, (string)w["viewName"], i)).ToList();
				for (var i = 0; i < names.Count; i++)
				{
					var v = new Item { Type = "view", Id = wb.Id * 100 + i + 1, Index = i, Name = names[i], Url = UrlPart(names[i]), Site = wb.Site, Project = wb.Project, Owner = wb.Owner,
						Tags = wb.Tags, CreatedAt = wb.CreatedAt, UpdatedAt = wb.UpdatedAt.AddHours(-i), Workbook = wb };
					v.Path = wb.Url + "/" + v.Url;
					wb.Views.Add(v);
					Views.Add(v);
				}
				Workbooks.Add(wb);
			}
			foreach (var f in (JObject)c["favorites"])
				foreach (var path in f.Value)
					Favorites.Add(new Mark { User = UserNamed(f.Key), Item = ByPath((string)path), At = DateTime.UtcNow });
			foreach (var r in (JObject)c["recents"])
				foreach (var e in r.Value)
					Recents.Add(new Mark { User = UserNamed(r.Key), Item = ByPath((string)e[0]), At = Date(e[1]) });
			foreach (var e in c["comments"])
			{
				var by = e["by"] is JArray a ? a.Select(x => UserNamed((string)x)).ToArray() : new[] { UserNamed((string)e["by"]) };
				var count = (int?)e["count"] ?? 1;
				var every = (int?)e["snapshotEvery"] ?? 0;
				for (var i = 0; i < count; i++)
					Comments.Add(new Comment { Id = Comments.Count + 1, On = ByPath((string)e["on"]), Author = by[i % by.Length],
						CreatedAt = e["at"] != null ? Date(e["at"]) : Date(e["from"]).AddHours(i * (double)e["stepHours"]),
						Text = string.Format(CultureInfo.InvariantCulture, (string)e["text"], i + 1), Snapshot = (bool?)e["snapshot"] ?? (every > 0 && i % every == every - 1) });
			}
		}

		public static DateTime Date(JToken t) => DateTime.Parse((string)t, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

		public static string Iso(DateTime d) => d.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);

		static string UrlPart(string name) => new string(name.Where(char.IsLetterOrDigit).ToArray());

		public Site SiteOf(string nameOrUrl) => nameOrUrl == null ? null
			: Sites.FirstOrDefault(s => string.Equals(s.UrlName, nameOrUrl, StringComparison.OrdinalIgnoreCase)) ?? Sites.FirstOrDefault(s => string.Equals(s.Name, nameOrUrl, StringComparison.OrdinalIgnoreCase));

		public User UserNamed(string name) => name == null ? null : Users.FirstOrDefault(u => string.Equals(u.Username, name, StringComparison.OrdinalIgnoreCase));

		public Item ByPath(string path) => path.Contains('/') ? Views.FirstOrDefault(v => string.Equals(v.Path, path, StringComparison.OrdinalIgnoreCase)) : Workbooks.FirstOrDefault(w => string.Equals(w.Url, path, StringComparison.OrdinalIgnoreCase));

		public Item Find(Site site, string type, int id) => (type == "workbook" ? Workbooks : Views).FirstOrDefault(i => i.Id == id && i.Site == site);

		public Session NewSession(User user, Site site)
		{
			var s = new Session { Id = NewId(), Xsrf = NewId(), User = user, Site = site };
			Sessions[s.Id] = s;
			return s;
		}

		public static string NewId() => Guid.NewGuid().ToString("N");

		public static string ImageUrl(User u) => "/userimages/" + u.Id;

		public JObject UserJson(User u, bool idAsString = false) => new JObject { ["id"] = idAsString ? (JToken)u.Id.ToString(CultureInfo.InvariantCulture) : u.Id,
			["username"] = u.Username, ["displayName"] = u.DisplayName, ["userImageUrl"] = ImageUrl(u) };

		public JObject WorkbookJson(Item w) => new JObject { ["id"] = S(w.Id), ["name"] = w.Name, ["tags"] = new JArray(w.Tags), ["displayTabs"] = w.DisplayTabs,
			["createdAt"] = Iso(w.CreatedAt), ["updatedAt"] = Iso(w.UpdatedAt), ["ownerId"] = S(w.Owner.Id), ["projectId"] = S(w.Project.Id), ["repositoryUrl"] = w.Url,
			["thumbnailUrl"] = "/thumb/workbooks/" + w.Id, ["defaultViewId"] = S(w.Views[0].Id), ["defaultViewUrl"] = w.Views[0].Path };

		public JObject ViewJson(Item v) => new JObject { ["id"] = S(v.Id), ["name"] = v.Name, ["path"] = v.Path, ["index"] = v.Index, ["tags"] = new JArray(v.Tags),
			["createdAt"] = Iso(v.CreatedAt), ["updatedAt"] = Iso(v.UpdatedAt), ["workbookId"] = S(v.Workbook.Id), ["thumbnailUrl"] = "/thumb/views/" + v.Id,
			["ownerId"] = S(v.Owner.Id), ["ownerName"] = v.Owner.DisplayName, ["projectName"] = v.Project.Name };

		public JObject CommentJson(Comment c) => new JObject { ["id"] = c.Id, ["text"] = c.Text, ["createdAt"] = Iso(c.CreatedAt), ["authorId"] = c.Author.Id,
			["vizSnapshot"] = c.Snapshot ? new JObject { ["id"] = c.Id, ["imageUrl"] = "/snapshots/" + c.Id + ".png", ["thumbnailUrl"] = "/snapshots/" + c.Id + "_thumb.png" } : null };

		/// <summary>The users and projects side tables for the given items.</summary>
		public void AddReferences(JObject result, IEnumerable<Item> items)
		{
			var list = items.ToList();
			result["users"] = new JArray(list.Select(i => i.Owner).Distinct().Select(u => UserJson(u)));
			result["projects"] = new JArray(list.Select(i => i.Project).Distinct().Select(p => new JObject { ["id"] = p.Id, ["name"] = p.Name }));
		}

		static string S(int i) => i.ToString(CultureInfo.InvariantCulture);
	}
}
