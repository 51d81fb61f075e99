// Stands in for Android.Views (+InputMethods) and the layout/menu inflaters of Mono.Android: views keep their state, raise their events on the device's input, inflate from the app's layout XML.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using StandIn;

namespace Android.Views
{
	public class Display : Java.Lang.Object
	{
		private protected Display() { }
		internal Display(SurfaceOrientation r) { Rotation = r; }
		public SurfaceOrientation Rotation { get; set; }
	}
	[Flags] public enum GravityFlags { Center = 17, Right = 5, Top = 48 }
	public interface IContextMenu : IMenu { }
	public interface IMenu
	{
		IMenuItem Add(string title);
		IMenuItem Add(int groupId, int itemId, int order, string title);
		IMenuItem FindItem(int id);
		void RemoveGroup(int groupId);
	}
	public interface IMenuItem
	{
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
		IMenuItem SetVisible(bool visible);
		int ItemId { get; }
	}
	public interface IMenuItemOnMenuItemClickListener { bool OnMenuItemClick(IMenuItem item); }
	public interface IViewParent { }
	public interface IWindowManager { Display DefaultDisplay { get; } }
	/// <summary>
	/// The default display here always reports Rotation0, whereas on Android its rotation follows
	/// the device's actual orientation.
	/// </summary>
	sealed class WindowManager : Java.Lang.Object, IWindowManager { public Display DefaultDisplay { get; } = new Display(SurfaceOrientation.Rotation0); }
	public enum Keycode { Enter = 66, Back = 4 }
	public class KeyEvent : Java.Lang.Object
	{
		private protected KeyEvent() { }
		internal KeyEvent(KeyEventActions a, Keycode k) { Action = a; KeyCode = k; }
		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
	}
	public enum KeyEventActions { Down = 0, Up = 1 }
	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context ctx;
		private protected LayoutInflater() { }
		internal LayoutInflater(Context c) { ctx = c; }
		public static LayoutInflater From(Context context) => new LayoutInflater(context);
		public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
		public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var x = AndroidHost.Xml("Layout", resource);
			if (x != null && x.Name.LocalName == "merge")
			{
				var g = root ?? new FrameLayout(ctx);
				foreach (var c in x.Elements()) AddChild(g, c);
				return g;
			}
			var v = x == null ? new FrameLayout(ctx) : Build(x);
			if (root != null) v.LayoutParameters ??= root.NewParams();
			if (root == null || !attachToRoot) return v;
			root.AddView(v);
			return root;
		}
		View Build(XElement e)
		{
			var attrs = new AttributeSet(e);
			var t = Resolve(e);
			var v = (View)(Ctor(t, typeof(Context), typeof(Android.Util.IAttributeSet))?.Invoke(new object[] { ctx, attrs })
				?? Ctor(t, typeof(Context))?.Invoke(new object[] { ctx }) ?? Ctor(t).Invoke(null));
			v.ctx ??= ctx;
			Apply(v, attrs);
			v.Inflated(attrs);
			if (v is ViewGroup g) foreach (var c in e.Elements()) AddChild(g, c);
			return v;
		}
		void AddChild(ViewGroup g, XElement c)
		{
			// A requestFocus tag is skipped here, whereas Android's inflater gives focus to the
			// enclosing view.
			if (c.Name.LocalName == "requestFocus") return;
			if (c.Name.LocalName != "include") { g.AddView(Build(c)); return; }
			var layout = (string)c.Attribute("layout") ?? "";
			var x = AndroidHost.Xml("Layout", AndroidHost.ResId("Layout", layout.Substring(layout.IndexOf('/') + 1)));
			if (x == null) return;
			if (x.Name.LocalName == "merge") { foreach (var cc in x.Elements()) AddChild(g, cc); return; }
			var v = Build(x);
			Apply(v, new AttributeSet(c));
			g.AddView(v);
		}
		static ConstructorInfo Ctor(Type t, params Type[] sig) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, sig, null);
		static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();
		static Type Resolve(XElement e) => types.GetOrAdd(e.Name.LocalName + (e.HasElements ? "+" : ""), _ =>
		{
			var n = e.Name.LocalName;
			var sa = typeof(View).Assembly;
			var t = n.Contains('.')
				? new[] { sa, AndroidHost.AppAssembly }.Where(a => a != null).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException x) { return x.Types.Where(y => y != null); } })
					.FirstOrDefault(y => string.Equals(y.FullName?.Replace('+', '.'), n, StringComparison.OrdinalIgnoreCase))
				: new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(p => sa.GetType(p + n)).FirstOrDefault(y => y != null);
			// An unknown or abstract tag quietly becomes a FrameLayout (if it has children) or a
			// plain View here, whereas Android's inflater throws an InflateException.
			return t != null && typeof(View).IsAssignableFrom(t) && !t.IsAbstract ? t : e.HasElements ? typeof(FrameLayout) : typeof(View);
		});
		/// <summary>
		/// Only id, text, hint, inputType textPassword, contentDescription, visibility, checked and
		/// enabled are applied here; Android applies every attribute the view class reads,
		/// including sizes, margins, colours and styles.
		/// </summary>
		static void Apply(View v, AttributeSet a)
		{
			var id = AndroidHost.IdOf(a["id"]);
			if (id != 0) v.Id = id;
			if (a["text"] != null && v is TextView tv) tv.Text = AndroidHost.Text(a["text"]);
			if (a["hint"] != null && v is TextView th) th.Hint = AndroidHost.Text(a["hint"]);
			if (a["inputType"] == "textPassword" && v is TextView ti) ti.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
			if (a["contentDescription"] != null) v.ContentDescription = AndroidHost.Text(a["contentDescription"]);
			if (a["visibility"] != null) v.Visibility = a["visibility"] == "gone" ? ViewStates.Gone : a["visibility"] == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			if (a["checked"] != null && v is CompoundButton cb) cb.Checked = a["checked"] == "true";
			if (a["enabled"] != null) v.Enabled = a["enabled"] != "false";
		}
	}
	public class MenuInflater : Java.Lang.Object
	{
		private protected MenuInflater() { }
		internal MenuInflater(Context c) { }
		public virtual void Inflate(int menuRes, IMenu menu)
		{
			if (menu is StandIn.Menu m && AndroidHost.Xml("Menu", menuRes) is XElement x) Fill(m, x, 0);
		}
		static void Fill(StandIn.Menu m, XElement e, int group)
		{
			foreach (var c in e.Elements())
			{
				var a = new AttributeSet(c);
				if (c.Name.LocalName == "group") { Fill(m, c, AndroidHost.IdOf(a["id"])); continue; }
				if (c.Name.LocalName != "item") continue;
				var i = (StandIn.MenuItem)m.Add(group, AndroidHost.IdOf(a["id"]), 0, AndroidHost.Text(a["title"]));
				i.Visible = a["visible"] != "false";
				i.Enabled = a["enabled"] != "false";
				i.Checkable = a["checkable"] == "true";
				i.Checked = a["checked"] == "true";
				if (c.Element(c.Name.Namespace + "menu") is XElement sub) Fill(i.SubMenu = new StandIn.Menu(), sub, 0);
			}
		}
	}
	public sealed class MotionEvent : Java.Lang.Object
	{
		private MotionEvent() { }
		internal MotionEvent(MotionEventActions a) { Action = a; }
		public MotionEventActions Action { get; }
	}
	[Flags] public enum MotionEventActions { Down = 0, Up = 1 }
	public enum ScrollbarStyles { OutsideOverlay = 33554432 }
	public enum SurfaceOrientation { Rotation0 = 0, Rotation180 = 2, Rotation270 = 3, Rotation90 = 1 }
	public class View : Java.Lang.Object
	{
		internal Context ctx;
		internal ViewGroup parent;
		internal bool attached, windowRoot;
		bool focused;
		IOnClickListener onClick;
		EventHandler click;
		internal Action DefaultClick;
		private protected View() { }
		private protected View(Context context) { ctx = context; }
		public event EventHandler Click { add { onClick = null; click += value; } remove { click -= value; } }
		public event EventHandler<CreateContextMenuEventArgs> ContextMenuCreated;
		public event EventHandler<FocusChangeEventArgs> FocusChange;
		public event EventHandler<KeyEventArgs> KeyPress;
		public event EventHandler<TouchEventArgs> Touch;
		public virtual void ClearFocus() { if (focused) { focused = false; FocusChange?.Invoke(this, new FocusChangeEventArgs(false)); } }
		public virtual T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
		public virtual View FindViewById(int id) => id == -1 ? null : Find(id);
		internal virtual View Find(int id) => Id == id ? this : null;
		internal virtual void Inflated(AttributeSet a) { }
		/// <summary>
		/// This always returns an empty array, whereas Android returns the view's current states,
		/// such as pressed, focused or enabled.
		/// </summary>
		public virtual int[] GetDrawableState() => new int[0];
		/// <summary>
		/// This does nothing here, whereas Android's Measure computes the measured width and
		/// height.
		/// </summary>
		public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }
		protected virtual void OnAttachedToWindow() { }
		protected virtual void OnDetachedFromWindow() { }
		protected virtual void OnDraw(Canvas canvas) { }
		/// <summary>
		/// This returns true even for a disabled view or one without a click handler, whereas
		/// Android returns false for a view that is not clickable.
		/// </summary>
		public virtual bool OnTouchEvent(MotionEvent e) { if (e.Action == MotionEventActions.Up && Enabled) DoClick(); return true; }
		public virtual bool Post(Action action) { AndroidHost.Post(action); return true; }
		public virtual bool RequestFocus() { if (!focused) { focused = true; FocusChange?.Invoke(this, new FocusChangeEventArgs(true)); } return true; }
		public virtual void RequestLayout() { }
		public virtual void SetBackgroundColor(Color color) => BackgroundColor = color;
		public virtual void SetBackgroundResource(int resid) => BackgroundResource = resid;
		public virtual void SetOnClickListener(IOnClickListener l) { onClick = l; click = null; }
		/// <summary>
		/// The right padding argument is ignored here, whereas Android sets all four sides.
		/// </summary>
		public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingStart = left; PaddingTop = top; PaddingBottom = bottom; }
		public virtual void SetWillNotDraw(bool willNotDraw) { }
		public Color BackgroundColor { get; private set; }
		public int BackgroundResource { get; private set; }
		public int Bottom => Height;
		public virtual string ContentDescription { get; set; }
		public virtual Context Context => ctx;
		public virtual float Elevation { get; set; }
		public virtual bool Enabled { get; set; } = true;
		/// <summary>
		/// The height is fixed at 1920, and the width is fixed at 1080, whatever the layout; on
		/// Android both come from layout.
		/// </summary>
		public virtual int Height => 1920;
		public virtual int Id { get; set; } = -1;
		public virtual bool IsShown => Visibility == ViewStates.Visible && (parent?.IsShown ?? (windowRoot && attached));
		public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
		/// <summary>
		/// Left, Top and the scroll offsets are always 0 here, whereas Android reports the view's
		/// real position after layout.
		/// </summary>
		public int Left => 0;
		public int MeasuredHeight => Height;
		public virtual int PaddingBottom { get; private set; }
		public virtual int PaddingStart { get; private set; }
		public virtual int PaddingTop { get; private set; }
		public virtual IViewParent Parent => parent;
		public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;
		public int Right => Width;
		public virtual bool ScrollbarFadingEnabled { get; set; }
		public virtual ScrollbarStyles ScrollBarStyle { get; set; }
		public int ScrollX => 0;
		public int ScrollY => 0;
		public int Top => 0;
		public virtual ViewStates Visibility { get; set; }
		public virtual int Width => 1080;
		public virtual Android.OS.IBinder WindowToken => attached ? Token.Instance : null;
		sealed class Token : Java.Lang.Object, Android.OS.IBinder { internal static readonly Token Instance = new Token(); }

		internal void Attach(bool on)
		{
			if (attached == on) return;
			attached = on;
			if (on) OnAttachedToWindow();
			if (this is ViewGroup g) foreach (var c in g.children.ToArray()) c.Attach(on);
			if (!on) OnDetachedFromWindow();
		}
		public void AttachToWindow(bool on) { windowRoot = true; Attach(on); }
		internal virtual void DoClick()
		{
			if (onClick != null) onClick.OnClick(this);
			else if (click != null) click(this, EventArgs.Empty);
			else DefaultClick?.Invoke();
		}
		public virtual bool HasClickHandler => onClick != null || click != null || DefaultClick != null || Touch != null;
		public void PerformClick()
		{
			if (Touch == null) { DoClick(); return; }
			foreach (var a in new[] { MotionEventActions.Down, MotionEventActions.Up })
			{
				var e = new TouchEventArgs(new MotionEvent(a));
				Touch(this, e);
				if (!e.Handled) OnTouchEvent(e.Event);
			}
		}
		public bool PerformLongClick()
		{
			if (ContextMenuCreated == null) return false;
			var m = new StandIn.Menu();
			ContextMenuCreated(this, new CreateContextMenuEventArgs(m));
			if (m.Items.Count > 0) AndroidHost.Popup = m;
			return true;
		}
		public bool PerformKey(Keycode code)
		{
			var handled = false;
			foreach (var a in new[] { KeyEventActions.Down, KeyEventActions.Up })
			{
				var e = new KeyEventArgs(new KeyEvent(a, code));
				KeyPress?.Invoke(this, e);
				handled |= KeyPress != null && e.Handled;
			}
			return handled;
		}
		public IEnumerable<View> Descendants() => new[] { this }.Concat(this is ViewGroup g ? g.children.ToArray().SelectMany(c => c.Descendants()) : Enumerable.Empty<View>());

		public class CreateContextMenuEventArgs : EventArgs
		{
			private protected CreateContextMenuEventArgs() { }
			internal CreateContextMenuEventArgs(IContextMenu m) { Menu = m; }
			public IContextMenu Menu { get; }
		}
		public class FocusChangeEventArgs : EventArgs
		{
			private protected FocusChangeEventArgs() { }
			internal FocusChangeEventArgs(bool f) { HasFocus = f; }
			public bool HasFocus { get; }
		}
		public interface IOnClickListener { void OnClick(View v); }
		public class KeyEventArgs : EventArgs
		{
			private protected KeyEventArgs() { }
			internal KeyEventArgs(KeyEvent e) { Event = e; }
			public KeyEvent Event { get; }
			public bool Handled { get; set; } = true;
			public Keycode KeyCode => Event.KeyCode;
		}
		public class TouchEventArgs : EventArgs
		{
			private protected TouchEventArgs() { }
			internal TouchEventArgs(MotionEvent e) { Event = e; }
			public MotionEvent Event { get; }
			public bool Handled { get; set; } = true;
		}
	}
	public class ViewGroup : View, IViewParent
	{
		internal readonly List<View> children = new List<View>();
		private protected ViewGroup() { }
		private protected ViewGroup(Context c) : base(c) { }
		public virtual void AddView(View child) => AddView(child, -1);
		public virtual void AddView(View child, int index)
		{
			// A child that already has a parent is moved here, and an out-of-range index is
			// clamped to the end; Android throws an IllegalStateException for an existing parent
			// and an IndexOutOfBoundsException for an index past the child count.
			child.parent?.RemoveView(child);
			children.Insert(index < 0 || index > children.Count ? children.Count : index, child);
			child.parent = this;
			child.LayoutParameters ??= NewParams();
			if (attached) child.Attach(true);
		}
		public virtual void AddView(View child, LayoutParams @params) { child.LayoutParameters = @params; AddView(child); }
		internal virtual LayoutParams NewParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
		public virtual View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
		public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
		public virtual void RemoveView(View view)
		{
			if (!children.Remove(view)) return;
			view.parent = null;
			view.Attach(false);
		}
		internal void RemoveAll() { foreach (var c in children.ToArray()) RemoveView(c); }
		internal override View Find(int id) => base.Find(id) ?? children.ToArray().Select(c => c.Find(id)).FirstOrDefault(v => v != null);
		public virtual int ChildCount => children.Count;
		public class LayoutParams : Java.Lang.Object
		{
			private protected LayoutParams() { }
			public const int MatchParent = -1;
			public const int WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public int Width { get; set; }
			public int Height { get; set; }
		}
		public class MarginLayoutParams : LayoutParams
		{
			private protected MarginLayoutParams() { }
			private protected MarginLayoutParams(int w, int h) : base(w, h) { }
		}
	}
	public enum ViewStates { Gone = 8, Invisible = 4, Visible = 0 }
	public abstract class Window : Java.Lang.Object
	{
		private protected Window() { }
		internal static Window Create() => new Impl();
		sealed class Impl : Window { }
		public WindowManagerFlags Flags { get; private set; } = WindowManagerFlags.DimBehind;
		public GravityFlags Gravity { get; private set; }
		public virtual void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
		/// <summary>
		/// This always returns true, whereas Android throws an AndroidRuntimeException if it is
		/// called after content has been added.
		/// </summary>
		public virtual bool RequestFeature(WindowFeatures featureId) => true;
		public virtual void SetGravity(GravityFlags gravity) => Gravity = gravity;
	}
	public enum WindowFeatures { NoTitle = 1 }
	[Flags] public enum WindowManagerFlags { DimBehind = 2 }
}
namespace Android.Views.InputMethods
{
	[Flags] public enum HideSoftInputFlags { None = 0 }
	public enum ImeAction { Go = 2 }
	public sealed class InputMethodManager : Java.Lang.Object
	{
		internal static readonly InputMethodManager Instance = new InputMethodManager();
		private InputMethodManager() { }
		/// <summary>
		/// This hides no keyboard and returns true for any non-null token, whereas Android returns
		/// whether the keyboard was actually hidden.
		/// </summary>
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
		public bool ShowSoftInput(View view, ShowFlags flags) => view != null;
	}
	[Flags] public enum ShowFlags { Implicit = 1 }
}
