// The phone, the host's part only: reads the app's manifest attributes, creates the application, routes intents,
// runs activity lifecycles and the main loop, and takes typed commands from standard input (the README lists them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace StandIn
{
	public sealed class Device : IHost, IDisposable
	{
		sealed class Entry { public Activity A; public Activity Caller; public int Code = -1, State; }
		sealed class Manifest { public Type Type; public ActivityAttribute Attr; public IntentFilterAttribute[] Filters; }
		readonly List<Entry> stack = new List<Entry>();
		readonly StringBuilder output = new StringBuilder();
		readonly List<string> recent = new List<string>();
		readonly string dataDir, resourcesDir;
		Assembly app;
		Manifest[] activities = new Manifest[0];
		MainLoop loop;
		public bool Quit { get; private set; }
		public List<string> Outside { get; } = new List<string>();

		readonly bool tablet;
		public Device(string dataDir = null, string resourcesDir = null, Assembly app = null, bool tablet = false)
		{
			this.tablet = tablet;
			this.dataDir = Path.GetFullPath(dataDir ?? Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N")));
			this.resourcesDir = resourcesDir;
			this.app = app;
		}
		public Activity Current => stack.LastOrDefault()?.A;

		public string Start()
		{
			try { app ??= Assembly.Load("SeldavexMobileAndroid"); } catch (Exception) { }
			app ??= AndroidHost.AppAssembly;
			AndroidHost.AppAssembly = app;
			AndroidHost.ResourcesDir = resourcesDir ?? (app == null ? null : Path.Combine(Path.GetDirectoryName(app.Location), "Resources"));
			AndroidHost.DataDir = dataDir;
			Directory.CreateDirectory(Path.Combine(dataDir, "files"));
			Environment.SetEnvironmentVariable("HOME", Path.Combine(dataDir, "files"));
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.Combine(dataDir, "files"));
			Directory.CreateDirectory(Path.Combine(dataDir, "cache"));
			Environment.SetEnvironmentVariable("TMPDIR", Path.Combine(dataDir, "cache"));
			AndroidHost.Host = this;
			AndroidHost.MainLoop = loop = new MainLoop(Crash);
			AndroidHost.Dialogs.Clear();
			AndroidHost.Popup = null;
			CookieManager.Instance.RemoveAllCookie();
			foreach (var l in new[] { AndroidHost.Messages, AndroidHost.Scripts, AndroidHost.Downloads }) AndroidHost.Take(l);
			var types = Types();
			activities = types.Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract)
				.Select(t => new Manifest { Type = t, Attr = t.GetCustomAttribute<ActivityAttribute>(), Filters = t.GetCustomAttributes<IntentFilterAttribute>().ToArray() }).ToArray();
			return Execute(() =>
			{
				var at = types.Where(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract).OrderBy(t => t.GetCustomAttribute<ApplicationAttribute>() == null).FirstOrDefault();
				AndroidHost.Application = null;
				if (at != null)
					AndroidHost.Application = (Application)Activator.CreateInstance(at, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
						new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null);
				if (tablet && at != null) AndroidHost.Application.Resources.Configuration.ScreenLayout = Android.Content.Res.ScreenLayout.SizeLarge;
				AndroidHost.Application?.OnCreate();
				var main = activities.FirstOrDefault(a => a.Attr?.MainLauncher == true);
				if (main == null) { Print("no MainLauncher activity"); return; }
				Launch(main.Type, new Intent(Intent.ActionMain) { Component = main.Type }.AddCategory(Intent.CategoryLauncher), null, -1);
			});
		}
		Type[] Types()
		{
			try { return app?.GetTypes() ?? new Type[0]; }
			catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
		}

		public string Run(string command)
		{
			var parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return "";
			var cmd = parts[0].ToLowerInvariant();
			var arg = parts.Length > 1 ? parts[1] : null;
			var rest = parts.Length > 2 ? parts[2] : null;
			if (cmd == "wait") return Execute(() => { }, arg != null && int.TryParse(arg, out var ms) ? ms : 1000);
			return Execute(() => Command(cmd, arg, rest, command.Trim()));
		}

		string Execute(Action a, int waitMs = 0)
		{
			using (var done = new ManualResetEventSlim())
			{
				loop.Post(_ => { try { a(); } finally { done.Set(); } }, null);
				if (!done.Wait(60000)) Print("! the main loop is blocked");
			}
			if (waitMs > 0) Thread.Sleep(waitMs);
			loop.Settle(150, 3000);
			lock (output)
			{
				foreach (var m in AndroidHost.Take(AndroidHost.Messages)) { Print("message: " + m); recent.Add("message: " + m); }
				foreach (var d in AndroidHost.Take(AndroidHost.Downloads)) { Print("download: " + d); recent.Add("download: " + d); }
				foreach (var d in AndroidHost.Take(AndroidHost.Scripts)) recent.Add("script: " + (d.Length > 100 ? d.Substring(0, 100) + "..." : d));
				var s = output.ToString();
				output.Clear();
				return s;
			}
		}
		void Print(string line) { lock (output) output.AppendLine(line); }
		void Crash(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			Android.Runtime.AndroidEnvironment.Raise(e);
			Print("! crash: " + e.GetType().Name + ": " + e.Message);
			foreach (var f in (e.StackTrace ?? "").Split('\n').Select(x => x.Trim()).Where(x => x.Contains("Seldavex")).Take(3)) Print("!   " + f);
		}

		void Command(string cmd, string arg, string rest, string line)
		{
			if (Current == null && cmd != "open" && cmd != "quit") { Print("(no activity)"); return; }
			View v = null;
			if (new[] { "tap", "longtap", "type", "enter", "check", "item", "longitem", "refresh", "scroll", "page" }.Contains(cmd))
			{
				v = Find(arg);
				if (v == null && cmd == "tap" && MenuItem(arg) != null) { Menu(arg); return; }
				if (v == null) { Print("no view " + arg); return; }
				if (!v.IsShown) { Print(arg + " is not shown"); return; }
				if (!v.Enabled && cmd != "scroll" && cmd != "page") { Print(arg + " is disabled"); return; }
				if (cmd == "item" || cmd == "longitem" || cmd == "scroll") v = v.Descendants().FirstOrDefault(x => x.IsShown && (x is RecyclerView || x is AdapterView || x is Android.Support.Design.Widget.TabLayout)) ?? v;
				if (cmd == "check") v = v.Descendants().OfType<CompoundButton>().FirstOrDefault(x => x.IsShown) ?? v;
			}
			int n = 0;
			if ((cmd == "item" || cmd == "longitem" || cmd == "page") && !int.TryParse(rest, out n)) { Print("usage: " + cmd + " ID N"); return; }
			switch (cmd)
			{
				case "screen": Screen(); break;
				case "tap":
					var target = new[] { v }.Concat(Ancestors(v)).FirstOrDefault(x => x.HasClickHandler) ?? v;
					if (!target.Enabled) Print(arg + " is disabled"); else target.PerformClick();
					break;
				case "longtap": if (!v.PerformLongClick()) Print(arg + " has no long-press action"); break;
				case "type":
					v.RequestFocus();
					if (v is TextView tv) tv.Text = rest ?? "";
					else if (v is SearchView sv) sv.Query = rest ?? "";
					else Print(arg + " takes no text");
					break;
				case "enter": if (!v.PerformKey(Keycode.Enter)) Print(arg + " did not handle Enter"); break;
				case "check": if (v is CompoundButton) v.PerformClick(); else Print(arg + " is not checkable"); break;
				case "item":
					if (v is RecyclerView r) { if (!r.PerformItemClick(n)) Print("no item " + n); }
					else if (v is AdapterView av) { if (!av.PerformItemClick(n)) Print("no item handler"); }
					else if (v is Android.Support.Design.Widget.TabLayout tl && tl.GetTabAt(n) is { } tab) tab.Select();
					else Print(arg + " is not a list");
					break;
				case "longitem": if (!(v is RecyclerView lr) || !lr.PerformItemLongClick(n)) Print("no long-press action on item " + n); break;
				case "refresh":
					var srl = Ancestors(v).Concat(v.Descendants()).OfType<SwipeRefreshLayout>().FirstOrDefault();
					if (srl == null || !srl.PerformRefresh()) Print(arg + " cannot be refreshed");
					break;
				case "scroll": if (v is RecyclerView sr) sr.PerformScroll(rest == "up" ? -100 : 100); else Print(arg + " does not scroll"); break;
				case "page": if (v is ViewPager vp) vp.SetCurrentItem(n, true); else Print(arg + " is not a pager"); break;
				case "menu": Menu(rest == null ? arg : arg + " " + rest); break;
				case "dialog": Dialog(arg + (rest == null ? "" : " " + rest)); break;
				case "back": Back(); break;
				case "open":
					if (arg == null) { Print("usage: open URI"); break; }
					Route(null, new Intent(Intent.ActionView, Android.Net.Uri.Parse(arg)).AddCategory(Intent.CategoryBrowsable).AddFlags(ActivityFlags.NewTask), -1);
					break;
				case "shake": Android.Hardware.SensorManager.Shake(); break;
				case "js":
					var wv = Roots().SelectMany(r => r.Descendants()).OfType<WebView>().LastOrDefault(x => x.IsShown);
					if (wv == null) Print("no web view"); else wv.EvaluateJavascript(line.Substring(3), null);
					break;
				case "quit": foreach (var e in stack.ToArray().Reverse()) Destroy(e); stack.Clear(); Quit = true; break;
				default: Print("unknown command: " + line); break;
			}
		}

		static IEnumerable<View> Ancestors(View v) { for (var p = v.Parent as View; p != null; p = p.Parent as View) yield return p; }
		static int IdOf(string name) => name == null ? 0 : name == "home" ? Android.Resource.Id.Home : int.TryParse(name, out var n) ? n : AndroidHost.AndroidIds.GetValueOrDefault(name, AndroidHost.ResId("Id", name));
		IEnumerable<View> Roots()
		{
			List<Android.App.Dialog> ds;
			lock (AndroidHost.Dialogs) ds = AndroidHost.Dialogs.ToList();
			return Enumerable.Reverse(ds).Select(d => d.ContentView).Append(Current?.ContentView).Where(r => r != null);
		}
		View Find(string name)
		{
			var id = IdOf(name);
			var all = Roots().SelectMany(r => r.Descendants()).Where(x => id != 0 ? x.Id == id : name != null && x.ContentDescription == name).ToList();
			return all.FirstOrDefault(x => x.IsShown) ?? all.FirstOrDefault();
		}
		IEnumerable<StandIn.Menu> Menus() =>
			new[] { AndroidHost.Popup }.Concat(Roots().SelectMany(r => r.Descendants()).OfType<Android.Support.Design.Widget.NavigationView>().Select(x => (StandIn.Menu)x.Menu))
				.Append(Current?.OptionsMenu).Where(m => m != null);
		// An item is named by its id name, or by its title when it has no id (items added in code).
		static Func<StandIn.MenuItem, bool> Named(string name) { var id = IdOf(name); return i => id != 0 ? i.ItemId == id : name != null && string.Equals(i.Title, name, StringComparison.OrdinalIgnoreCase); }
		StandIn.MenuItem MenuItem(string name) => Menus().Select(m => m.All().FirstOrDefault(Named(name))).FirstOrDefault(i => i != null);
		void Menu(string name)
		{
			if (name == null) { foreach (var m in Menus()) Print("menu: " + Items(m)); return; }
			var id = IdOf(name);
			var menu = Menus().FirstOrDefault(m => m.All().Any(Named(name)));
			var item = menu?.All().First(Named(name));
			if (item != null && (!item.Visible || !item.Enabled)) { Print(name + " is not available"); return; }
			if (id == 0 && item == null) { Print("no menu item " + name); return; }
			if (menu != null && menu != Current.OptionsMenu) menu.Select(item);
			else if (!Current.PerformOptionsItemSelected(item?.ItemId ?? id) && item == null) Print("no menu item " + name);
		}
		static string Items(StandIn.Menu m) => string.Join(", ", m.All().Where(i => i.Visible).Select(i => (i.Name ?? "-") + " \"" + i.Title + "\"" + (i.Checkable ? i.Checked ? " [x]" : " [ ]" : "") + (i.Enabled ? "" : " disabled")));
		void Dialog(string name)
		{
			if (AndroidHost.Popup is StandIn.Menu p)
			{
				var i = p.All().FirstOrDefault(x => x.Visible && (string.Equals(x.Title, name, StringComparison.OrdinalIgnoreCase) || x.Name == name));
				if (i == null) Print("no popup item " + name); else p.Select(i);
				return;
			}
			Android.App.Dialog d;
			lock (AndroidHost.Dialogs) d = AndroidHost.Dialogs.LastOrDefault();
			if (d == null) { Print("no dialog"); return; }
			var keys = new Dictionary<string, int> { ["positive"] = -1, ["negative"] = -2, ["neutral"] = -3 };
			var b = (d as AlertDialog)?.Buttons.FirstOrDefault(x => string.Equals(x.Value.Text, name, StringComparison.OrdinalIgnoreCase) || keys.TryGetValue(name.ToLowerInvariant(), out var k) && k == x.Key).Value;
			var v = b ?? Find(name);
			if (v == null) Print("no dialog button " + name); else v.PerformClick();
		}
		void Back()
		{
			if (AndroidHost.Popup != null) { AndroidHost.Popup = null; return; }
			Android.App.Dialog d;
			lock (AndroidHost.Dialogs) d = AndroidHost.Dialogs.LastOrDefault();
			if (d != null) d.Cancel(); else Current.PerformBackPressed();
		}

		void Screen()
		{
			var a = Current;
			Print("activity: " + a.GetType().Name + (a.Title != null ? " \"" + a.Title + "\"" : "") + (a.IsFinishing ? " (finishing)" : ""));
			if (a is AppCompatActivity ac && ac.SupportActionBar.Title != null) Print("toolbar: \"" + ac.SupportActionBar.Title + "\"");
			if (a.OptionsMenu != null && a.OptionsMenu.All().Any(i => i.Visible)) Print("menu: " + Items(a.OptionsMenu));
			foreach (var dl in a.ContentView?.Descendants().OfType<DrawerLayout>().Where(x => x.AnyOpen) ?? Enumerable.Empty<DrawerLayout>())
				foreach (var nv in dl.Descendants().OfType<Android.Support.Design.Widget.NavigationView>()) Print("drawer: " + Items((StandIn.Menu)nv.Menu));
			if (a.ContentView != null) Tree(a.ContentView, 1);
			List<Android.App.Dialog> ds;
			lock (AndroidHost.Dialogs) ds = AndroidHost.Dialogs.ToList();
			foreach (var d in ds)
			{
				var ad = d as AlertDialog;
				Print("dialog:" + (d.Title != null ? " \"" + d.Title + "\"" : "") + (ad?.Message != null ? " \"" + ad.Message + "\"" : ""));
				if (ad != null && ad.Buttons.Count > 0) Print("  buttons: " + string.Join(" ", ad.Buttons.Values.Select(b => "[" + b.Text + "]")));
				if (d.ContentView != null) Tree(d.ContentView, 2);
			}
			if (AndroidHost.Popup != null) Print("popup: " + string.Join(", ", AndroidHost.Popup.All().Where(i => i.Visible).Select(i => "\"" + i.Title + "\"")));
			lock (output) { foreach (var r in recent) Print("recent " + r); recent.Clear(); }
		}
		void Tree(View v, int depth)
		{
			if (v.Visibility != ViewStates.Visible) return;
			var line = Describe(v);
			if (line != null) Print(new string(' ', 2 * depth++) + line);
			if (v is RecyclerView r)
				for (int i = 0; i < r.ChildCount; i++) { Print(new string(' ', 2 * depth) + "[" + (r.FirstVisible + i) + "]"); Tree(r.GetChildAt(i), depth + 1); }
			else if (v is AdapterView l)
				for (int i = 0; i < l.ChildCount; i++) { Print(new string(' ', 2 * depth) + "[" + i + "]"); Tree(l.GetChildAt(i), depth + 1); }
			else if (v is ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++) Tree(g.GetChildAt(i), depth);
		}
		static string Describe(View v)
		{
			var name = AndroidHost.ResName("Id", v.Id) ?? v.ContentDescription;
			var p = new List<string>();
			switch (v)
			{
				case CompoundButton c: p.Add(c.Checked ? "[x]" : "[ ]"); if (c.Text.Length > 0) p.Add("\"" + c.Text + "\""); break;
				case EditText e:
					var secret = ((int)e.InputType & 0xff0) == (int)Android.Text.InputTypes.TextVariationPassword;
					p.Add("\"" + (secret ? new string('*', e.Text.Length) : e.Text) + "\"");
					if (e.Text.Length == 0 && e.Hint != null) p.Add("hint:\"" + e.Hint + "\"");
					break;
				case TextView t: if (t.Text.Length > 0) p.Add("\"" + t.Text + "\""); break;
				case ImageView i: if (i.Source != null) p.Add("image:" + i.Source); break;
				case WebView w: p.Add("url:" + (w.Url ?? "-")); if (w.Title != null) p.Add("title:\"" + w.Title + "\""); break;
				case RecyclerView r: p.Add("items:" + (r.GetAdapter()?.ItemCount ?? 0)); break;
				case ListView l: p.Add("items:" + (l.Adapter?.Count ?? 0)); break;
				case ViewPager vp: p.Add("page:" + vp.CurrentItem + "/" + (vp.Adapter?.Count ?? 0)); break;
				case SwipeRefreshLayout s: if (s.Refreshing) p.Add("refreshing"); break;
				case SearchView sv: p.Add("query:\"" + sv.Query + "\""); break;
				case ProgressBar _: p.Add("busy"); break;
			}
			if (!v.Enabled) p.Add("disabled");
			if (name == null && p.Count == 0) return null;
			return (name ?? "-") + " " + v.GetType().Name + (p.Count > 0 ? " " + string.Join(" ", p) : "");
		}

		public void StartActivity(Context from, Intent intent, int requestCode) => AndroidHost.Post(() => Route(from as Activity, intent, requestCode));
		public void Finish(Activity activity) => AndroidHost.Post(() => Remove(activity));
		public bool IsTaskRoot(Activity activity) => stack.FirstOrDefault()?.A == activity;
		public void SendOutside(Intent intent)
		{
			var target = intent.Action == Intent.ActionChooser ? intent.Extras?.Get(Intent.ExtraIntent) as Intent ?? intent : intent;
			var s = (target.Action == Intent.ActionSend ? "share " : target.Action == Intent.ActionView ? "view " : "") + target;
			Outside.Add(s);
			lock (output) { Print("outside: " + s); recent.Add("outside: " + s); }
		}

		void Route(Activity from, Intent intent, int code)
		{
			var t = intent.Component != null ? (typeof(Activity).IsAssignableFrom(intent.Component) ? intent.Component : null)
				: activities.FirstOrDefault(a => a.Filters.Any(f => Matches(f, intent)))?.Type;
			if (t != null) { Launch(t, intent, from, code); return; }
			// Every intent that no activity of the app matches counts as sent to another app. The
			// platform throws ActivityNotFoundException when nothing on the device resolves it.
			SendOutside(intent);
			if (code >= 0) from?.PerformActivityResult(code, Result.Canceled, null);
		}
		static bool Matches(IntentFilterAttribute f, Intent i)
		{
			if (f.Actions == null || !f.Actions.Contains(i.Action)) return false;
			// The filter need not list the default category here. The platform adds that category
			// to implicit intents passed to StartActivity, so a filter without it never matches
			// them.
			if (!i.Categories.All(c => f.Categories != null && f.Categories.Contains(c))) return false;
			if (f.DataScheme == null) return i.Data == null;
			var u = i.Data;
			if (u == null || !string.Equals(f.DataScheme, u.Scheme, StringComparison.OrdinalIgnoreCase)) return false;
			if (f.DataHost != null && !(f.DataHost.StartsWith("*") ? (u.Host ?? "").EndsWith(f.DataHost.Substring(1), StringComparison.OrdinalIgnoreCase) : string.Equals(f.DataHost, u.Host, StringComparison.OrdinalIgnoreCase))) return false;
			return f.DataPathPattern == null || Regex.IsMatch(u.Path ?? "", "^" + Regex.Replace(f.DataPathPattern, @"[^.*\\\w/]", m => "\\" + m.Value) + "$");
		}
		void Launch(Type t, Intent intent, Activity caller, int code)
		{
			var mode = activities.FirstOrDefault(a => a.Type == t)?.Attr?.LaunchMode ?? 0;
			intent.Component ??= t;
			// Only NewTask together with ClearTask is honoured. Other flags such as ClearTop or
			// SingleTop are ignored, and a SingleTop launch mode still creates a new instance.
			if ((intent.Flags & ActivityFlags.ClearTask) != 0 && (intent.Flags & ActivityFlags.NewTask) != 0)
			{
				foreach (var x in stack.ToArray().Reverse()) Destroy(x);
				stack.Clear();
			}
			else if ((mode == Android.Content.PM.LaunchMode.SingleTask || mode == Android.Content.PM.LaunchMode.SingleInstance) && stack.FirstOrDefault(x => x.A.GetType() == t) is Entry old)
			{
				if (old != stack.Last())
				{
					var top = stack.Last();
					if (top.State == 4) { top.A.PerformPause(); top.State = 3; }
					if (mode == Android.Content.PM.LaunchMode.SingleTask) foreach (var x in stack.SkipWhile(x => x != old).Skip(1).Reverse().ToArray()) { Destroy(x); stack.Remove(x); }
					else { stack.Remove(old); stack.Add(old); if (top.State == 3) { top.A.PerformStop(); top.State = 2; } }
				}
				old.A.PerformNewIntent(intent);
				ResumeTop();
				return;
			}
			var prev = stack.LastOrDefault();
			if (prev?.State == 4) { prev.A.PerformPause(); prev.State = 3; }
			var a = (Activity)Activator.CreateInstance(t);
			a.Intent = intent;
			var e = new Entry { A = a, Caller = caller, Code = code };
			stack.Add(e);
			a.PerformCreate(null);
			e.State = 1;
			if (!a.IsFinishing) { a.PerformStart(); e.State = 3; a.PerformResume(); e.State = 4; lock (output) recent.Add("shown: " + t.Name); }
			if (prev != null && prev.State == 3) { prev.A.PerformStop(); prev.State = 2; }
		}
		void Remove(Activity a)
		{
			var e = stack.FirstOrDefault(x => x.A == a);
			if (e == null) return;
			var wasTop = e == stack.Last();
			Destroy(e);
			stack.Remove(e);
			if (e.Code >= 0 && e.Caller != null && stack.Any(x => x.A == e.Caller)) e.Caller.PerformActivityResult(e.Code, Result.Canceled, null);
			if (wasTop) ResumeTop();
		}
		static void Destroy(Entry e)
		{
			if (e.State == 4) e.A.PerformPause();
			if (e.State >= 3) e.A.PerformStop();
			if (e.State >= 1) e.A.PerformDestroy();
			e.State = 0;
		}
		void ResumeTop()
		{
			var t = stack.LastOrDefault();
			if (t == null) { Print("(the app has closed)"); return; }
			if (t.State < 3) { t.A.PerformStart(); t.State = 3; }
			if (t.State < 4) { t.A.PerformResume(); t.State = 4; }
		}

		public void Dispose()
		{
			if (loop == null) return;
			if (!Quit) Run("quit");
			loop.Stop();
			if (AndroidHost.Host == this) { AndroidHost.Host = null; AndroidHost.MainLoop = null; }
			loop = null;
		}
	}
}
