// Stand-in-only: the plug through which the device program (stubs/Device) hosts the app, and the app's resource lookups.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace StandIn
{
	public interface IHost
	{
		void StartActivity(Context from, Intent intent, int requestCode);
		void Finish(Activity activity);
		void SendOutside(Intent intent);
		bool IsTaskRoot(Activity activity);
	}

	public static class AndroidHost
	{
		static Assembly app;
		public static Assembly AppAssembly
		{
			get => app ??= AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetType("Seldavex.Mobile.Resource") != null);
			set { app = value; ids.Clear(); }
		}
		public static string ResourcesDir { get; set; }
		public static string DataDir { get; set; } = Path.Combine(Path.GetTempPath(), "standin-android");
		public static string PackageName { get; set; } = "com.seldavex.mobile";
		public static IHost Host { get; set; }
		public static SynchronizationContext MainLoop { get; set; }
		public static Application Application { get; set; }
		public static readonly List<string> Messages = new List<string>();
		public static readonly List<string> Scripts = new List<string>();
		public static readonly List<string> Downloads = new List<string>();
		public static readonly List<Dialog> Dialogs = new List<Dialog>();
		public static Menu Popup { get; set; }

		public static void Post(Action a)
		{
			if (MainLoop == null) a(); else MainLoop.Post(_ => a(), null);
		}
		public static void Run(Action a)
		{
			if (MainLoop == null || SynchronizationContext.Current == MainLoop) a(); else MainLoop.Post(_ => a(), null);
		}
		public static void Record(List<string> list, string s) { lock (list) list.Add(s); }
		public static string[] Take(List<string> list) { lock (list) { var r = list.ToArray(); list.Clear(); return r; } }

		static readonly ConcurrentDictionary<string, Dictionary<string, int>> ids = new ConcurrentDictionary<string, Dictionary<string, int>>();
		public static Dictionary<string, int> Ids(string kind) => ids.GetOrAdd(kind, k =>
		{
			var d = new Dictionary<string, int>();
			var t = AppAssembly?.GetType("Seldavex.Mobile.Resource+" + k);
			if (t != null)
				foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
					d[f.Name] = (int)f.GetValue(null);
			return d;
		});
		public static int ResId(string kind, string name) => name != null && Ids(kind).TryGetValue(name, out var v) ? v : 0;
		public static string ResName(string kind, int id) => Ids(kind).FirstOrDefault(p => p.Value == id).Key ?? (kind == "Id" ? AndroidIds.FirstOrDefault(p => p.Value == id).Key : null);
		public static readonly Dictionary<string, int> AndroidIds = new Dictionary<string, int> { ["android:home"] = Android.Resource.Id.Home, ["android:list"] = 16908298 };

		static readonly ConcurrentDictionary<string, XElement> xml = new ConcurrentDictionary<string, XElement>();
		internal static XElement Xml(string kind, int id)
		{
			var name = ResName(kind, id);
			return name == null ? null : Xml(Path.Combine(kind.ToLowerInvariant(), name + ".xml"));
		}
		internal static XElement Xml(string rel) => ResourcesDir == null ? null : xml.GetOrAdd(rel, r =>
		{
			var p = Path.Combine(ResourcesDir, r);
			return File.Exists(p) ? XDocument.Load(p).Root : null;
		});

		static Dictionary<string, string> values;
		public static string Value(string type, string name)
		{
			if (values == null)
			{
				var d = new Dictionary<string, string>();
				var dir = ResourcesDir == null ? null : Path.Combine(ResourcesDir, "values");
				if (dir != null && Directory.Exists(dir))
					foreach (var f in Directory.GetFiles(dir, "*.xml"))
						foreach (var e in XDocument.Load(f).Root.Elements())
							d[e.Name.LocalName + "/" + (string)e.Attribute("name")] = Unescape(e.Value);
				values = d;
			}
			return values.TryGetValue(type + "/" + name, out var v) ? v : null;
		}
		static string Unescape(string s) => s.Trim().Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n").Replace("\\@", "@");
		public static string String(int id) { var n = ResName("String", id); return n == null ? null : Value("string", n) ?? n; }
		internal static string Text(string s) => s != null && s.StartsWith("@string/") ? Value("string", s.Substring(8)) ?? s.Substring(8) : s;
		internal static int IdOf(string s)
		{
			if (s == null) return 0;
			var i = s.IndexOf("id/");
			if (i < 0) return 0;
			var n = s.Substring(i + 3);
			return s.StartsWith("@android:") ? AndroidIds.GetValueOrDefault("android:" + n) : ResId("Id", n);
		}
	}

	public sealed class AttributeSet : Android.Util.IAttributeSet
	{
		public readonly Dictionary<string, string> Values;
		public AttributeSet(XElement e) { Values = e.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value); }
		public string GetAttributeValue(string ns, string name) => Values.TryGetValue(name, out var v) ? v : null;
		public string this[string name] => GetAttributeValue(null, name);
	}

	public class Menu : Java.Lang.Object, IContextMenu
	{
		public readonly List<MenuItem> Items = new List<MenuItem>();
		public IMenuItem Add(string title) => Add(0, 0, 0, title);
		public IMenuItem Add(int groupId, int itemId, int order, string title) { var i = new MenuItem { GroupId = groupId, ItemId = itemId, Title = title }; Items.Add(i); return i; }
		public IMenuItem FindItem(int id) => All().FirstOrDefault(i => i.ItemId == id);
		public void RemoveGroup(int groupId) => Items.RemoveAll(i => i.GroupId == groupId);
		public IEnumerable<MenuItem> All() => Items.SelectMany(i => new[] { i }.Concat(i.SubMenu?.All() ?? Enumerable.Empty<MenuItem>()));
		public void Clear() => Items.Clear();
		public Func<MenuItem, bool> OnSelect { get; set; }
		public bool Select(MenuItem i) { if (AndroidHost.Popup == this) AndroidHost.Popup = null; return i.Enabled && (i.Invoke() || (OnSelect?.Invoke(i) ?? false)); }
	}

	public class MenuItem : Java.Lang.Object, IMenuItem
	{
		public int GroupId { get; set; }
		public int ItemId { get; set; }
		public string Title { get; set; }
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public bool Checkable { get; set; }
		public bool Checked { get; set; }
		public Menu SubMenu { get; set; }
		public IMenuItemOnMenuItemClickListener Listener { get; set; }
		public IMenuItem SetEnabled(bool enabled) { Enabled = enabled; return this; }
		public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
		public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener) { Listener = menuItemClickListener; return this; }
		public bool Invoke() => Listener?.OnMenuItemClick(this) ?? false;
		public string Name => AndroidHost.ResName("Id", ItemId);
	}
}
