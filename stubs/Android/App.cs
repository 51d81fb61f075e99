// Stands in for Android.App of Mono.Android and the support libraries' Android.Support.V4.App/V4.Content/V7.App: activities, fragments with their lifecycle, dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.App
{
	/// <summary>
	/// Runs activity and fragment lifecycles in-process. The Perform methods, called by whatever
	/// hosts the activity, run the matching On callbacks and push the activity's fragment manager
	/// through integer states: 0 none, 1 created, 2 view created, 3 started, 4 resumed. Move walks
	/// a fragment one step at a time and recurses into child managers. Transactions record ops that
	/// are replayed, or reversed for the back stack. Dialogs join a shared host list while showing,
	/// and permissions, downloads and file URIs are answered locally.
	/// </summary>
	public class Activity : ContextThemeWrapper
	{
		View content;
		public Activity() { }
		public View ContentView => content;
		public StandIn.Menu OptionsMenu { get; private set; }
		public virtual T FindViewById<T>(int id) where T : View => content?.FindViewById(id) as T;
		public virtual void Finish() { if (IsFinishing) return; IsFinishing = true; AndroidHost.Host?.Finish(this); }
		public virtual void InvalidateOptionsMenu() { if (OptionsMenu != null) PerformCreateOptionsMenu(); }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual void OnBackPressed()
		{
			if (this is Android.Support.V4.App.FragmentActivity f && f.SupportFragmentManager.PopBackStackImmediate()) return;
			Finish();
		}
		protected virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
		public virtual void OnLowMemory() { }
		protected virtual void OnNewIntent(Intent intent) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		protected virtual void OnPause() { }
		protected virtual void OnResume() { }
		protected virtual void OnStart() { }
		protected virtual void OnStop() { }
		public virtual void RunOnUiThread(Action action) => AndroidHost.Run(action);
		public virtual void SetContentView(View view)
		{
			content?.AttachToWindow(false);
			content = view;
			view.windowRoot = true;
			if (Resumed) view.AttachToWindow(true);
		}
		public virtual void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.Host?.StartActivity(this, intent, requestCode);
		public virtual Application Application => AndroidHost.Application;
		public virtual Intent Intent { get; set; }
		public virtual bool IsDestroyed { get; private set; }
		public virtual bool IsFinishing { get; private set; }
		public virtual bool IsTaskRoot => AndroidHost.Host?.IsTaskRoot(this) ?? true;
		public virtual MenuInflater MenuInflater => new MenuInflater(this);
		public virtual string Title { get; set; }
		public virtual IWindowManager WindowManager { get; } = new WindowManager();

		public bool Resumed { get; private set; }
		Android.Support.V4.App.FragmentManagerImpl Fm => (this as Android.Support.V4.App.FragmentActivity)?.SupportFragmentManager as Android.Support.V4.App.FragmentManagerImpl;
		internal IEnumerable<Android.Support.V4.App.Fragment> MenuFragments => Fm?.Tree().Where(f => f.HasOptionsMenu && !f.IsHidden && f.state >= 1) ?? Enumerable.Empty<Android.Support.V4.App.Fragment>();
		public void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); Fm?.Dispatch(1); }
		public void PerformStart() { OnStart(); Fm?.Dispatch(3); }
		public void PerformResume()
		{
			OnResume(); Fm?.Dispatch(4); Resumed = true;
			content?.AttachToWindow(true);
			if (OptionsMenu == null) PerformCreateOptionsMenu();
		}
		public void PerformPause() { Resumed = false; Fm?.Dispatch(3); OnPause(); }
		public void PerformStop() { Fm?.Dispatch(2); OnStop(); }
		public void PerformDestroy() { Fm?.Dispatch(0); content?.AttachToWindow(false); IsDestroyed = true; lock (AndroidHost.Dialogs) AndroidHost.Dialogs.RemoveAll(d => d.Context == this); }
		public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
		public void PerformBackPressed() => OnBackPressed();
		public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
		public void PerformLowMemory() { OnLowMemory(); foreach (var f in Fm?.Tree().ToArray() ?? new Android.Support.V4.App.Fragment[0]) f.OnLowMemory(); }
		public void PerformCreateOptionsMenu()
		{
			var m = new StandIn.Menu();
			OnCreateOptionsMenu(m);
			foreach (var f in MenuFragments.ToArray()) f.OnCreateOptionsMenu(m, MenuInflater);
			foreach (var f in MenuFragments.ToArray()) f.OnPrepareOptionsMenu(m);
			OptionsMenu = m;
		}
		public bool PerformOptionsItemSelected(int id)
		{
			var item = OptionsMenu?.FindItem(id) ?? new StandIn.MenuItem { ItemId = id };
			if (item is StandIn.MenuItem mi && mi.Invoke()) return true;
			return OnOptionsItemSelected(item) || MenuFragments.ToArray().Any(f => f.OnOptionsItemSelected(item));
		}
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public ConfigChanges ConfigurationChanges { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public bool MainLauncher { get; set; }
		public string Name { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public string Theme { get; set; }
	}
	public class Application : ContextWrapper
	{
		private protected Application() { }
		protected Application(nint javaReference, Android.Runtime.JniHandleOwnership transfer) { AndroidHost.Application = this; }
		public virtual void OnCreate() { }
		public static Context Context => AndroidHost.Application;
		/// <summary>
		/// Android gives the main looper's context; when no host loop is set, this falls back to
		/// the caller's current context or to a plain SynchronizationContext, which posts to the
		/// thread pool.
		/// </summary>
		public static SynchronizationContext SynchronizationContext => AndroidHost.MainLoop ?? SynchronizationContext.Current ?? new SynchronizationContext();
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
		public bool AllowBackup { get; set; }
		public bool Debuggable { get; set; }
		public string Icon { get; set; }
		public string Label { get; set; }
		public bool LargeHeap { get; set; }
		public bool ResizeableActivity { get; set; }
		public string Theme { get; set; }
	}
	public class ContextThemeWrapper : ContextWrapper { private protected ContextThemeWrapper() { } }
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		IDialogInterfaceOnCancelListener cancel;
		IDialogInterfaceOnShowListener show;
		internal Action Dismissed;
		private protected Dialog() { }
		internal Dialog(Context c) { Context = c; }
		public Context Context { get; }
		public View ContentView { get; internal set; }
		public string Title { get; internal set; }
		public bool IsShowing { get; private set; }
		public bool CanceledOnTouchOutside { get; private set; } = true;
		public void SetCanceledOnTouchOutside(bool b) => CanceledOnTouchOutside = b;
		public void SetOnCancelListener(IDialogInterfaceOnCancelListener l) => cancel = l;
		public void SetOnShowListener(IDialogInterfaceOnShowListener l) => show = l;
		public virtual void Show()
		{
			if (IsShowing) return;
			IsShowing = true;
			lock (AndroidHost.Dialogs) AndroidHost.Dialogs.Add(this);
			ContentView?.AttachToWindow(true);
			// The show listener runs synchronously inside Show here, while Android delivers OnShow
			// later through the dialog's handler.
			show?.OnShow(this);
		}
		public void Dismiss()
		{
			if (!IsShowing) return;
			IsShowing = false;
			lock (AndroidHost.Dialogs) AndroidHost.Dialogs.Remove(this);
			ContentView?.AttachToWindow(false);
			Dismissed?.Invoke();
		}
		public event EventHandler CancelEvent;
		public void Cancel() { cancel?.OnCancel(this); CancelEvent?.Invoke(this, EventArgs.Empty); Dismiss(); }
		public virtual Window Window { get; } = Window.Create();
	}
	public class DownloadManager : Java.Lang.Object
	{
		internal static readonly DownloadManager Instance = new DownloadManager();
		long next;
		private protected DownloadManager() { }
		/// <summary>
		/// Nothing is downloaded: the request is only recorded and ids count up from 1, unlike the
		/// real DownloadManager, which returns a provider-assigned id and starts the transfer.
		/// </summary>
		public virtual long Enqueue(Request request) { AndroidHost.Record(AndroidHost.Downloads, request.ToString()); return Interlocked.Increment(ref next); }
		public class Request : Java.Lang.Object
		{
			readonly Android.Net.Uri uri;
			readonly List<string> headers = new List<string>();
			private protected Request() { }
			public Request(Android.Net.Uri uri) { this.uri = uri; }
			public virtual Request AddRequestHeader(string header, string value) { headers.Add(header + ": " + value); return this; }
			/// <summary>
			/// The visibility is ignored here; Android uses it to decide whether a download
			/// notification is shown.
			/// </summary>
			public virtual Request SetNotificationVisibility(DownloadVisibility visibility) => this;
			public override string ToString() => uri + (headers.Count > 0 ? " (headers: " + string.Join(", ", headers) + ")" : "");
		}
	}
	public enum DownloadVisibility { VisibleNotifyCompleted = 1 }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		private IntentFilterAttribute() { }
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public bool AutoVerify { get; set; }
		public string[] Categories { get; set; }
		public string DataHost { get; set; }
		public string DataPathPattern { get; set; }
		public string DataScheme { get; set; }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class MetaDataAttribute : Attribute
	{
		private MetaDataAttribute() { }
		public MetaDataAttribute(string name) { Name = name; }
		public string Name { get; }
		public string Resource { get; set; }
	}
	public enum PopBackStackFlags { Inclusive = 1 }
	public enum Result { Canceled = 0, Ok = -1 }
	public abstract class Service : ContextWrapper
	{
		protected Service() { }
		public abstract Android.OS.IBinder OnBind(Intent intent);
		public virtual void OnCreate() { }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute { public string Name { get; set; } }
}
namespace Android.Support.V4.App
{
	using Android.App;
	using View = Android.Views.View;
	public class DialogFragment : Fragment
	{
		internal Dialog dialog;
		public DialogFragment() { }
		public virtual void Dismiss() => dialog?.Dismiss();
		public virtual void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(0, this, tag).Commit();
		public virtual Dialog Dialog => dialog;
		public virtual bool ShowsDialog { get; set; } = true;
	}
	public class Fragment : Java.Lang.Object
	{
		internal FragmentManagerImpl fm, child;
		internal FragmentActivity activity;
		internal int state, containerId;
		internal string tag;
		internal bool added, hidden;
		public Fragment() { }
#pragma warning disable CS0612
		public virtual void OnAttach(Context context) { if (context is Activity a) OnAttach(a); }
#pragma warning restore CS0612
		[Obsolete] public virtual void OnAttach(Activity activity) { }
		public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnDestroy() { }
		public virtual void OnDestroyView() { }
		public virtual void OnHiddenChanged(bool hidden) { }
		public virtual void OnLowMemory() { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		public virtual void OnPause() { }
		public virtual void OnPrepareOptionsMenu(IMenu menu) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
		public virtual void OnResume() { }
		public virtual void OnSaveInstanceState(Bundle outState) { }
		public virtual void OnStart() { }
		public virtual void OnStop() { }
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		/// <summary>
		/// Every requested permission is reported as granted, on a later post and without asking,
		/// whereas Android prompts the user and may deny.
		/// </summary>
		public virtual void RequestPermissions(string[] permissions, int requestCode) =>
			AndroidHost.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray()));
		public virtual void StartActivity(Intent intent) => AndroidHost.Host?.StartActivity(activity, intent, -1);
		public virtual FragmentActivity Activity => activity;
		public virtual Bundle Arguments { get; set; }
		public virtual FragmentManager ChildFragmentManager => child ??= new FragmentManagerImpl(null, this);
		public virtual Context Context => activity;
		public virtual FragmentManager FragmentManager => fm;
		public virtual bool HasOptionsMenu { get; set; }
		public virtual bool IsHidden => hidden;
		public virtual bool IsVisible => added && !hidden && View != null && View.attached && View.Visibility == ViewStates.Visible;
		public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;
		public virtual bool RetainInstance { get; set; }
		public virtual View View { get; internal set; }
		public string Tag => tag;
		public int Id => containerId;
		public bool IsAdded => added;
		public bool IsResumed => state == 4;
	}
	public class FragmentActivity : Activity
	{
		FragmentManagerImpl fm;
		private protected FragmentActivity() { }
		public virtual FragmentManager SupportFragmentManager => fm ??= new FragmentManagerImpl(this, null);
	}
	public abstract class FragmentManager : Java.Lang.Object
	{
		private protected FragmentManager() { }
		public abstract FragmentTransaction BeginTransaction();
		public abstract bool ExecutePendingTransactions();
		public abstract Fragment FindFragmentByTag(string tag);
		public abstract Fragment FindFragmentById(int id);
		public abstract void PopBackStack(string name, int flags);
		public abstract void PopBackStack();
		public abstract bool PopBackStackImmediate();
		public abstract int BackStackEntryCount { get; }
		public abstract IList<Fragment> Fragments { get; }
	}
	public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		readonly FragmentManager fm;
		private protected FragmentStatePagerAdapter() { }
		public FragmentStatePagerAdapter(FragmentManager fm) { this.fm = fm; }
		public abstract Fragment GetItem(int position);
		/// <summary>
		/// Each page is added by its own immediate transaction and no page state is saved; the
		/// library batches page changes into one transaction committed when the update finishes and
		/// keeps the saved state of destroyed pages.
		/// </summary>
		internal override object InstantiateItem(ViewGroup container, int position)
		{
			var f = GetItem(position);
			fm.BeginTransaction().Add(container.Id, f, null).CommitAllowingStateLoss();
			return f;
		}
		internal override void DestroyItem(ViewGroup container, int position, object item) { if (item is Fragment f) fm.BeginTransaction().Remove(f).CommitAllowingStateLoss(); }
	}
	public abstract class FragmentTransaction : Java.Lang.Object
	{
		private protected FragmentTransaction() { }
		public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);
		public abstract FragmentTransaction AddToBackStack(string name);
		public abstract int Commit();
		public abstract int CommitAllowingStateLoss();
		public abstract FragmentTransaction Hide(Fragment fragment);
		public abstract FragmentTransaction Remove(Fragment fragment);
		public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);
		public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);
		public abstract FragmentTransaction Show(Fragment fragment);
	}
	public class ListFragment : Fragment
	{
		IListAdapter adapter;
		ListView own, hooked;
		public ListFragment() { }
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => own = new ListView(Context);
		public virtual void OnListItemClick(ListView l, View v, int position, long id) { }
		public virtual IListAdapter ListAdapter
		{
			get => adapter;
			set
			{
				adapter = value;
				var l = ListView;
				if (l == null) return;
				l.Adapter = value;
				if (hooked != l) { hooked = l; l.ItemClick += (s, e) => OnListItemClick(l, e.View, e.Position, e.Id); }
			}
		}
		/// <summary>
		/// Takes the first ListView anywhere under the view, or else the one this fragment built;
		/// the library instead looks up the view with the Android list id and throws when it is
		/// missing.
		/// </summary>
		public virtual ListView ListView => View?.Descendants().OfType<ListView>().FirstOrDefault() ?? own;
	}

	sealed class FragmentManagerImpl : FragmentManager
	{
		sealed class Op { public char Cmd; public int Container; public Fragment F; public string Tag; public List<Fragment> Removed = new List<Fragment>(); }
		sealed class Record : FragmentTransaction
		{
			readonly FragmentManagerImpl fm;
			internal readonly List<Op> Ops = new List<Op>();
			internal string Name;
			internal bool Stacked;
			internal Record(FragmentManagerImpl fm) { this.fm = fm; }
			FragmentTransaction Do(char c, int id, Fragment f, string tag) { Ops.Add(new Op { Cmd = c, Container = id, F = f, Tag = tag }); return this; }
			public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Do('a', containerViewId, fragment, tag);
			public override FragmentTransaction AddToBackStack(string name) { Stacked = true; Name = name; return this; }
			/// <summary>
			/// Runs the transaction at once unless one is already executing and returns the op
			/// count; Android schedules commits on the main thread and returns the back stack id,
			/// or -1 when the transaction is not on the back stack.
			/// </summary>
			public override int Commit() { fm.Enqueue(this); return Ops.Count; }
			/// <summary>
			/// Android's plain Commit throws once the state has been saved; this stub never makes
			/// that check, so both commits behave alike.
			/// </summary>
			public override int CommitAllowingStateLoss() => Commit();
			public override FragmentTransaction Hide(Fragment fragment) => Do('h', 0, fragment, null);
			public override FragmentTransaction Remove(Fragment fragment) => Do('r', 0, fragment, null);
			public override FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Do('p', containerViewId, fragment, tag);
			public override FragmentTransaction Replace(int containerViewId, Fragment fragment) => Do('p', containerViewId, fragment, null);
			public override FragmentTransaction Show(Fragment fragment) => Do('s', 0, fragment, null);
		}
		readonly FragmentActivity activity;
		readonly Fragment parent;
		readonly List<Fragment> added = new List<Fragment>();
		readonly List<Record> stack = new List<Record>();
		readonly Queue<Record> pending = new Queue<Record>();
		int state;
		bool executing;
		internal FragmentManagerImpl(FragmentActivity a, Fragment p) { activity = a; parent = p; }
		FragmentActivity Host => activity ?? parent?.activity;
		internal IEnumerable<Fragment> Tree() => added.ToArray().SelectMany(f => new[] { f }.Concat(f.child?.Tree() ?? Enumerable.Empty<Fragment>()));
		public override FragmentTransaction BeginTransaction() => new Record(this);
		public override bool ExecutePendingTransactions() { var any = pending.Count > 0; Drain(); return any; }
		public override Fragment FindFragmentByTag(string tag) => added.LastOrDefault(f => f.tag == tag) ?? Stacked().LastOrDefault(f => f.tag == tag);
		public override Fragment FindFragmentById(int id) => added.LastOrDefault(f => f.containerId == id) ?? Stacked().LastOrDefault(f => f.containerId == id);
		IEnumerable<Fragment> Stacked() => stack.SelectMany(r => r.Ops.SelectMany(o => o.Removed.Append(o.Cmd == 'r' ? o.F : null))).Where(f => f != null);
		public override void PopBackStack() => AndroidHost.Post(() => Pop(null, 0));
		public override void PopBackStack(string name, int flags) => AndroidHost.Post(() => Pop(name, flags));
		public override bool PopBackStackImmediate() => Pop(null, 0);
		public override int BackStackEntryCount => stack.Count;
		public override IList<Fragment> Fragments => added.ToList();
		void Enqueue(Record r) { pending.Enqueue(r); if (!executing) Drain(); }
		void Drain()
		{
			if (executing) return;
			executing = true;
			try { while (pending.Count > 0) Execute(pending.Dequeue()); }
			finally { executing = false; }
		}
		bool Pop(string name, int flags)
		{
			Drain();
			// With stack [A, B, C] and name "B", the index is 1, plus 1 when not inclusive, so
			// only C is popped; inclusive pops C and B. A null name always pops just the top
			// record, even with Inclusive, whereas Android then clears the whole stack.
			var i = name == null ? stack.Count - 1 : stack.FindLastIndex(r => r.Name == name) + ((flags & 1) == 0 ? 1 : 0);
			if (i < 0 || i >= stack.Count || name != null && stack.FindLastIndex(r => r.Name == name) < 0) return false;
			while (stack.Count > i) { var r = stack[stack.Count - 1]; stack.RemoveAt(stack.Count - 1); Reverse(r); }
			return true;
		}
		void Execute(Record r)
		{
			foreach (var o in r.Ops)
				switch (o.Cmd)
				{
					case 'a': AddF(o.F, o.Container, o.Tag); break;
					case 'p':
						o.Removed = added.Where(f => f.containerId == o.Container && f != o.F).ToList();
						foreach (var f in o.Removed) RemoveF(f, r.Stacked);
						AddF(o.F, o.Container, o.Tag);
						break;
					case 'r': RemoveF(o.F, r.Stacked); break;
					case 'h': SetHidden(o.F, true); break;
					case 's': SetHidden(o.F, false); break;
				}
			if (r.Stacked) stack.Add(r);
			Menus(r);
		}
		void Reverse(Record r)
		{
			foreach (var o in Enumerable.Reverse(r.Ops))
				switch (o.Cmd)
				{
					case 'a': RemoveF(o.F, false); break;
					case 'p': RemoveF(o.F, false); foreach (var f in o.Removed) AddF(f, o.Container, f.tag); break;
					case 'r': AddF(o.F, o.F.containerId, o.F.tag); break;
					case 'h': SetHidden(o.F, false); break;
					case 's': SetHidden(o.F, true); break;
				}
			Menus(r);
		}
		void Menus(Record r) { if (r.Ops.Any(o => o.F.HasOptionsMenu || o.Removed.Any(f => f.HasOptionsMenu))) Host?.InvalidateOptionsMenu(); }
		void AddF(Fragment f, int container, string tag)
		{
			if (f.added) return;
			f.containerId = container;
			f.tag = tag ?? f.tag;
			if (f is DialogFragment d && container != 0) d.ShowsDialog = false;
			f.added = true;
			f.fm = this;
			added.Add(f);
			Move(f, state);
		}
		void RemoveF(Fragment f, bool keep)
		{
			if (!added.Remove(f)) return;
			f.added = false;
			Move(f, keep ? 1 : 0);
		}
		void SetHidden(Fragment f, bool h)
		{
			if (f.hidden == h) return;
			f.hidden = h;
			if (f.View != null) f.View.Visibility = h ? ViewStates.Gone : ViewStates.Visible;
			f.OnHiddenChanged(h);
		}
		internal void Dispatch(int s)
		{
			state = s;
			foreach (var f in added.ToArray()) Move(f, s);
			if (s == 0) foreach (var f in Stacked().ToArray()) Move(f, 0);
		}
		void Move(Fragment f, int target)
		{
			while (f.state < target)
			{
				switch (f.state)
				{
					// Creation, view creation and OnViewCreated always get a null saved-state
					// bundle here, so nothing is restored, unlike Android after an activity is
					// recreated.
					case 0: f.fm = this; f.activity = Host; f.OnAttach((Context)Host); f.OnCreate(null); break;
					case 1: CreateView(f); break;
					case 2: f.OnStart(); if (f is DialogFragment d && d.ShowsDialog) d.dialog?.Show(); break;
					case 3: f.OnResume(); break;
				}
				f.state++;
				f.child?.Dispatch(f.state);
			}
			while (f.state > target)
			{
				f.child?.Dispatch(f.state - 1);
				switch (f.state)
				{
					case 4: f.OnPause(); break;
					case 3: f.OnStop(); break;
					case 2:
						f.OnDestroyView();
						if (f is DialogFragment d && d.dialog != null) { d.dialog.Dismissed = null; d.dialog.Dismiss(); d.dialog = null; }
						(f.View?.parent)?.RemoveView(f.View);
						f.View = null;
						break;
					case 1: f.OnDestroy(); break;
				}
				f.state--;
			}
		}
		void CreateView(Fragment f)
		{
			var host = Host;
			var container = f.containerId == 0 ? null : (parent != null ? parent.View?.FindViewById(f.containerId) : host?.FindViewById<View>(f.containerId)) as ViewGroup;
			var d = f as DialogFragment;
			if (d != null && d.ShowsDialog)
			{
				d.dialog = new Dialog(host);
				d.dialog.Dismissed = () => { if (d.added) BeginTransaction().Remove(d).CommitAllowingStateLoss(); };
			}
			var v = f.OnCreateView(LayoutInflater.From(host), container, null);
			f.View = v;
			if (v == null) return;
			if (d != null && d.ShowsDialog) d.dialog.ContentView = v;
			else { if (f.hidden) v.Visibility = ViewStates.Gone; container?.AddView(v); }
			f.OnViewCreated(v, null);
		}
	}
}
namespace Android.Support.V4.Content
{
	public class ContextCompat : Java.Lang.Object
	{
		private protected ContextCompat() { }
		/// <summary>
		/// Always Granted here; Android returns Denied for permissions that have not been granted.
		/// </summary>
		public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
		public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => Android.Graphics.Drawables.Drawable.Of(id);
	}
	public class FileProvider : Java.Lang.Object
	{
		private protected FileProvider() { }
		/// <summary>
		/// Only the file name follows the authority, with no mapping through the provider's
		/// configured paths, so same-named files in different folders get the same URI; the library
		/// encodes the folder through those paths.
		/// </summary>
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
			Android.Net.Uri.Parse("content://" + authority + "/" + Uri.EscapeDataString(System.IO.Path.GetFileName(file.AbsolutePath)));
	}
}
namespace Android.Support.V7.App
{
	public abstract class ActionBar : Java.Lang.Object
	{
		private protected ActionBar() { }
		internal static ActionBar Create() => new Impl();
		public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
		public abstract void SetHomeActionContentDescription(string description);
		public abstract void SetHomeAsUpIndicator(int resId);
		public abstract void SetHomeButtonEnabled(bool enabled);
		public abstract string Title { get; set; }
		public bool HomeAsUp { get; private protected set; }
		sealed class Impl : ActionBar
		{
			public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
			/// <summary>
			/// Only the home-as-up flag is kept; the description, indicator and home-button state
			/// are dropped here.
			/// </summary>
			public override void SetHomeActionContentDescription(string description) { }
			public override void SetHomeAsUpIndicator(int resId) { }
			public override void SetHomeButtonEnabled(bool enabled) { }
			public override string Title { get; set; }
		}
	}
	public class AlertDialog : AppCompatDialog
	{
		readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();
		private protected AlertDialog() { }
		internal AlertDialog(Context c) : base(c) { }
		public string Message { get; private set; }
		public IReadOnlyDictionary<int, Button> Buttons => buttons;
		/// <summary>
		/// Buttons exist as soon as Create returns; on Android, GetButton gives null until the
		/// dialog has been created by showing it.
		/// </summary>
		public virtual Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var b) ? b : null;
		public virtual void SetView(View view, int viewSpacingLeft, int viewSpacingTop, int viewSpacingRight, int viewSpacingBottom) => ContentView = view;
		public class Builder : Java.Lang.Object
		{
			readonly Context ctx;
			string title, message;
			readonly List<(int which, string text, EventHandler<DialogClickEventArgs> h)> list = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
			private protected Builder() { }
			public Builder(Context context) { ctx = context; }
			public virtual AlertDialog Create()
			{
				var d = new AlertDialog(ctx) { Title = title, Message = message };
				foreach (var (w, t, h) in list)
				{
					var b = new Button(ctx) { Text = t };
					b.DefaultClick = () => { h?.Invoke(d, new DialogClickEventArgs(w)); d.Dismiss(); };
					d.buttons[w] = b;
				}
				return d;
			}
			public virtual Builder SetMessage(string message) { this.message = message; return this; }
			Builder Button(int w, string text, EventHandler<DialogClickEventArgs> h) { list.RemoveAll(x => x.which == w); list.Add((w, text, h)); return this; }
			public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-2, text, handler);
			public virtual Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-3, text, handler);
			public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-1, text, handler);
			public virtual Builder SetTitle(string title) { this.title = title; return this; }
		}
	}
	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		ActionBar bar;
		public AppCompatActivity() { }
		public Android.Support.V7.Widget.Toolbar Toolbar { get; private set; }
		/// <summary>
		/// The toolbar is only stored; SupportActionBar is a separate object whose title and flags
		/// never reach it, whereas the library wraps the toolbar as the action bar.
		/// </summary>
		public virtual void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => Toolbar = toolbar;
		public virtual ActionBar SupportActionBar => bar ??= ActionBar.Create();
	}
	public class AppCompatDelegate : Java.Lang.Object
	{
		private protected AppCompatDelegate() { }
		public static bool CompatVectorFromResourcesEnabled { get; set; }
	}
	public class AppCompatDialog : Android.App.Dialog
	{
		private protected AppCompatDialog() { }
		internal AppCompatDialog(Context c) : base(c) { }
	}
}
