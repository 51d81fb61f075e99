// Stands in for the Android support libraries' widgets (Android.Support.V4.View/V4.Widget/V7.Widget/Design.Widget): lists bind their adapter's items, pagers instantiate their pages.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.Support.V4.View
{
	using View = global::Android.Views.View;
	public class GravityCompat : Java.Lang.Object { private protected GravityCompat() { } public const int Start = 8388611; }
	public abstract class PagerAdapter : Java.Lang.Object
	{
		internal ViewPager pager;
		private protected PagerAdapter() { }
		public virtual void NotifyDataSetChanged() => pager?.Populate();
		public abstract int Count { get; }
		internal virtual object InstantiateItem(ViewGroup container, int position) => null;
		internal virtual void DestroyItem(ViewGroup container, int position, object item) { }
	}
	public class ViewPager : ViewGroup
	{
		PagerAdapter adapter;
		int current;
		object item;
		readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
		private protected ViewPager() { }
		public ViewPager(Context context) : base(context) { }
		public ViewPager(Context context, IAttributeSet attrs) : base(context) { }
		public virtual void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);
		public virtual void SetCurrentItem(int item, bool smoothScroll)
		{
			if (adapter == null || adapter.Count == 0) { current = item; return; }
			item = Math.Max(0, Math.Min(item, adapter.Count - 1));
			if (item == current && this.item != null) return;
			Destroy();
			current = item;
			Populate();
			// Only OnPageSelected is ever raised, unlike ViewPager, which also calls
			// OnPageScrolled and OnPageScrollStateChanged while a page changes.
			foreach (var l in listeners.ToArray()) l.OnPageSelected(item);
		}
		public virtual PagerAdapter Adapter
		{
			get => adapter;
			set
			{
				Destroy();
				if (adapter != null) adapter.pager = null;
				adapter = value;
				current = 0;
				if (value != null) value.pager = this;
				Populate();
			}
		}
		public int CurrentItem => current;
		public object CurrentObject => item;
		void Destroy() { if (item != null) adapter?.DestroyItem(this, current, item); item = null; }
		internal void Populate()
		{
			if (adapter == null || adapter.Count == 0) { Destroy(); return; }
			if (current >= adapter.Count) { Destroy(); current = adapter.Count - 1; }
			// Only the current page is instantiated, unlike ViewPager, which by default also keeps
			// one page on each side of it.
			item ??= adapter.InstantiateItem(this, current);
		}
		public interface IOnPageChangeListener
		{
			void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
			void OnPageScrollStateChanged(int state);
			void OnPageSelected(int position);
		}
	}
}
namespace Android.Support.V4.Widget
{
	public class DrawerLayout : ViewGroup
	{
		readonly HashSet<int> open = new HashSet<int>();
		private protected DrawerLayout() { }
		public virtual void CloseDrawer(int gravity) => open.Remove(gravity);
		public virtual void CloseDrawers() => open.Clear();
		public virtual bool IsDrawerOpen(int drawerGravity) => open.Contains(drawerGravity);
		/// <summary>
		/// Any gravity value is simply recorded, and the exact int must match in IsDrawerOpen,
		/// unlike DrawerLayout, which throws when no drawer has that gravity.
		/// </summary>
		public virtual void OpenDrawer(int gravity) => open.Add(gravity);
		public bool AnyOpen => open.Count > 0;
	}
	public class SwipeRefreshLayout : ViewGroup
	{
		private protected SwipeRefreshLayout() { }
		public SwipeRefreshLayout(Context context) : base(context) { }
		public event EventHandler Refresh;
		public virtual bool Refreshing { get; set; }
		public bool PerformRefresh()
		{
			if (!Enabled || Refreshing) return false;
			Refreshing = true;
			Refresh?.Invoke(this, EventArgs.Empty);
			return true;
		}
	}
}
namespace Android.Support.V7.Widget
{
	public class DefaultItemAnimator : SimpleItemAnimator
	{
		public DefaultItemAnimator() { }
		public virtual bool CanReuseUpdatedViewHolder(RecyclerView.ViewHolder viewHolder) => true;
	}
	public class GridLayoutManager : LinearLayoutManager
	{
		private protected GridLayoutManager() { }
		public GridLayoutManager(Context context, int spanCount) { SpanCount = spanCount; }
		/// <summary>
		/// The lookup is ignored here, so every item takes one span, unlike GridLayoutManager,
		/// which asks it for each item's span size.
		/// </summary>
		public virtual void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup) { }
		public virtual int SpanCount { get; set; }
		public abstract class SpanSizeLookup : Java.Lang.Object
		{
			protected SpanSizeLookup() { }
			public abstract int GetSpanSize(int position);
		}
	}
	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		private protected LinearLayoutManager() { }
		public const int Vertical = 1;
		public LinearLayoutManager(Context context) { }
		/// <summary>
		/// Orientation and reverseLayout are ignored in this stub.
		/// </summary>
		public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }
		/// <summary>
		/// This gives the first bound position in the window of Span items, not the first item
		/// actually visible on screen.
		/// </summary>
		public virtual int FindFirstVisibleItemPosition() => rv?.FirstVisible ?? -1;
		public virtual int FindLastVisibleItemPosition() => rv?.LastVisible ?? -1;
		public virtual bool StackFromEnd { get; set; }
	}
	public class PopupMenu : Java.Lang.Object
	{
		readonly Context ctx;
		private protected PopupMenu() { }
		readonly StandIn.Menu menu = new StandIn.Menu();
		public PopupMenu(Context context, Views.View anchor) { ctx = context; menu.OnSelect = i => { var h = MenuItemClick; h?.Invoke(this, new MenuItemClickEventArgs(i)); return h != null; }; }
		public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
		public virtual void Show() => AndroidHost.Popup = menu;
		public virtual IMenu Menu => menu;
		public virtual MenuInflater MenuInflater => new MenuInflater(ctx);
		public class MenuItemClickEventArgs : EventArgs
		{
			private protected MenuItemClickEventArgs() { }
			internal MenuItemClickEventArgs(IMenuItem i) { Item = i; }
			public IMenuItem Item { get; }
			public bool Handled { get; set; } = true;
		}
	}
	public class RecyclerView : ViewGroup
	{
		public static int Window { get; set; } = 12;
		Adapter adapter;
		LayoutManager lm;
		readonly List<OnScrollListener> scroll = new List<OnScrollListener>();
		readonly SortedDictionary<int, ViewHolder> holders = new SortedDictionary<int, ViewHolder>();
		readonly List<ViewHolder> pool = new List<ViewHolder>();
		int first, laidCount;
		bool laying, again, placed;
		private protected RecyclerView() { }
		public RecyclerView(Context context) : base(context) { }
		/// <summary>
		/// Decorations are ignored, so OnDrawOver is never called here.
		/// </summary>
		public virtual void AddItemDecoration(ItemDecoration decor) { }
		public virtual void AddOnScrollListener(OnScrollListener listener) => scroll.Add(listener);
		public virtual ViewHolder FindViewHolderForAdapterPosition(int position) => holders.TryGetValue(position, out var h) ? h : null;
		public virtual Adapter GetAdapter() => adapter;
		public virtual LayoutManager GetLayoutManager() => lm;
		public virtual void RemoveOnScrollListener(OnScrollListener listener) => scroll.Remove(listener);
		public virtual void ScrollToPosition(int position)
		{
			if (holders.ContainsKey(position)) return;
			first = position < first ? position : position - Span + 1;
			Layout();
			foreach (var l in scroll.ToArray()) l.OnScrolled(this, 0, 0);
		}
		public virtual void SetAdapter(Adapter adapter)
		{
			if (this.adapter != null) { Clear(); pool.Clear(); this.adapter.views.Remove(this); this.adapter.OnDetachedFromRecyclerView(this); }
			this.adapter = adapter;
			placed = false;
			if (adapter != null) { adapter.views.Add(this); adapter.OnAttachedToRecyclerView(this); }
			Layout();
		}
		/// <summary>
		/// The animator is ignored in this stub.
		/// </summary>
		public virtual void SetItemAnimator(ItemAnimator animator) { }
		public virtual void SetLayoutManager(LayoutManager layout) { lm = layout; if (layout != null) layout.rv = this; placed = false; Layout(); }

		/// <summary>
		/// For example, with Window 12 and a grid of 3 spans, 36 items are bound at once, while
		/// RecyclerView binds only as many as fill its visible area.
		/// </summary>
		int Span => Window * Math.Max(1, (lm as GridLayoutManager)?.SpanCount ?? 1);
		public int FirstVisible => holders.Count == 0 ? -1 : holders.Keys.First();
		public int LastVisible => holders.Count == 0 ? -1 : holders.Keys.Last();
		void Clear()
		{
			foreach (var h in holders.Values) { adapter.OnViewRecycled(h); h.position = -1; pool.Add(h); }
			holders.Clear();
			RemoveAll();
		}
		internal void Layout()
		{
			if (laying) { again = true; return; }
			laying = true;
			try
			{
				do
				{
					again = false;
					if (adapter == null) break;
					Clear();
					if (lm == null) break;
					var n = laidCount = adapter.ItemCount;
					if (!placed && n > 0) { placed = true; if ((lm as LinearLayoutManager)?.StackFromEnd == true) first = n; }
					first = Math.Max(0, Math.Min(first, n - Span));
					lm.OnLayoutChildren(new Recycler(), new State());
					for (int i = first; i < Math.Min(n, first + Span) && !again; i++)
					{
						var t = adapter.GetItemViewType(i);
						var h = pool.FirstOrDefault(x => x.type == t);
						if (h != null) pool.Remove(h); else { h = adapter.OnCreateViewHolder(this, t); h.type = t; }
						h.position = i;
						holders[i] = h;
						adapter.OnBindViewHolder(h, i, new List<Java.Lang.Object>());
						AddView(h.ItemView);
						adapter.OnViewAttachedToWindow(h);
					}
				} while (again);
			}
			finally { laying = false; }
		}
		internal void Rebind(int start, int count, Java.Lang.Object payload)
		{
			if (adapter.ItemCount != laidCount) { Layout(); return; }
			for (int i = start; i < start + count; i++)
				if (holders.TryGetValue(i, out var h)) adapter.OnBindViewHolder(h, i, payload == null ? new List<Java.Lang.Object>() : new List<Java.Lang.Object> { payload });
		}
		public ViewHolder Reveal(int position) { if (position >= 0 && position < (adapter?.ItemCount ?? 0)) ScrollToPosition(position); return FindViewHolderForAdapterPosition(position); }
		public bool PerformItemClick(int position) { var h = Reveal(position); h?.ItemView.PerformClick(); return h != null; }
		public bool PerformItemLongClick(int position) => Reveal(position)?.ItemView.PerformLongClick() ?? false;
		public void PerformScroll(int dy)
		{
			first = dy > 0 ? int.MaxValue / 2 : 0;
			Layout();
			foreach (var l in scroll.ToArray()) l.OnScrolled(this, 0, dy);
		}

		public abstract class Adapter : Java.Lang.Object
		{
			internal readonly List<RecyclerView> views = new List<RecyclerView>();
			public Adapter() { }
			protected Adapter(nint javaReference, Android.Runtime.JniHandleOwnership transfer) { }
			public virtual int GetItemViewType(int position) => 0;
			void Each(Action<RecyclerView> a) { foreach (var v in views.ToArray()) a(v); }
			/// <summary>
			/// Binding happens at once, inside the notify call, unlike RecyclerView, which only
			/// requests a layout and binds on a later layout pass.
			/// </summary>
			public void NotifyDataSetChanged() => Each(v => v.Layout());
			public void NotifyItemChanged(int position) => Each(v => v.Rebind(position, 1, null));
			public void NotifyItemChanged(int position, Java.Lang.Object payload) => Each(v => v.Rebind(position, 1, payload));
			public void NotifyItemRangeChanged(int positionStart, int itemCount) => Each(v => v.Rebind(positionStart, itemCount, null));
			public void NotifyItemRangeRemoved(int positionStart, int itemCount) => NotifyDataSetChanged();
			public void NotifyItemRemoved(int position) => NotifyDataSetChanged();
			public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
			public abstract void OnBindViewHolder(ViewHolder holder, int position);
			public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }
			public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }
			public virtual void OnViewRecycled(Java.Lang.Object holder) { }
			public abstract int ItemCount { get; }
		}
		public abstract class ItemAnimator : Java.Lang.Object { private protected ItemAnimator() { } }
		public abstract class ItemDecoration : Java.Lang.Object
		{
			protected ItemDecoration() { }
			public virtual void OnDrawOver(Android.Graphics.Canvas c, RecyclerView parent, State state) { }
		}
		public abstract class LayoutManager : Java.Lang.Object
		{
			internal RecyclerView rv;
			private protected LayoutManager() { }
			public virtual void OnLayoutChildren(Recycler recycler, State state) { }
		}
		public abstract class OnScrollListener : Java.Lang.Object
		{
			protected OnScrollListener() { }
			public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
		}
		public class Recycler : Java.Lang.Object { internal Recycler() { } }
		public class State : Java.Lang.Object { internal State() { } }
		public abstract class ViewHolder : Java.Lang.Object
		{
			internal int position = -1, type;
			private protected ViewHolder() { }
			public ViewHolder(Views.View itemView) { ItemView = itemView; }
			public int AdapterPosition => position;
			public Views.View ItemView { get; set; }
			public int ItemViewType => type;
		}
	}
	public class SearchView : LinearLayout
	{
		string query = "";
		private protected SearchView() { }
		public SearchView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
		public SearchView(Context context) : base(context) { }
		public SearchView(Context context, IAttributeSet attrs) : base(context) { }
		protected SearchView(nint javaReference, Android.Runtime.JniHandleOwnership transfer) { }
		public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
		public virtual int MaxWidth { get; set; }
		public string Query
		{
			get => query;
			set { if (query == (value ?? "")) return; query = value ?? ""; QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(query)); }
		}
		public class QueryTextChangeEventArgs : EventArgs
		{
			private protected QueryTextChangeEventArgs() { }
			internal QueryTextChangeEventArgs(string t) { NewText = t; }
			public string NewText { get; }
			public bool Handled { get; set; } = true;
		}
	}
	public abstract class SimpleItemAnimator : RecyclerView.ItemAnimator { private protected SimpleItemAnimator() { } }
	public class Toolbar : ViewGroup
	{
		private protected Toolbar() { }
		/// <summary>
		/// Both icon setters have empty bodies here.
		/// </summary>
		public virtual void SetLogo(int resId) { }
		public virtual void SetNavigationIcon(int resId) { }
	}
}
namespace Android.Support.Design.Widget
{
	public class AppBarLayout : LinearLayout
	{
		private protected AppBarLayout() { }
		internal override ViewGroup.LayoutParams NewParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
		public new class LayoutParams : LinearLayout.LayoutParams
		{
			private protected LayoutParams() { }
			internal LayoutParams(int w, int h) : base(w, h) { }
			public int ScrollFlags { get; set; }
		}
	}
	public class CoordinatorLayout : ViewGroup { private protected CoordinatorLayout() { } }
	public class NavigationView : FrameLayout
	{
		readonly List<Views.View> headers = new List<Views.View>();
		private protected NavigationView() { }
		public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
		public virtual Views.View GetHeaderView(int index) => index >= 0 && index < headers.Count ? headers[index] : null;
		public virtual IMenu Menu { get; } = new StandIn.Menu();
		internal override void Inflated(AttributeSet a)
		{
			((StandIn.Menu)Menu).OnSelect = i => { var h = NavigationItemSelected; h?.Invoke(this, new NavigationItemSelectedEventArgs(i)); return h != null; };
			var layout = AndroidHost.ResId("Layout", a["headerLayout"]?.Split('/').Last());
			if (layout != 0) { var v = LayoutInflater.From(Context).Inflate(layout, this, false); headers.Add(v); AddView(v, 0); }
			var menu = AndroidHost.ResId("Menu", a["menu"]?.Split('/').Last());
			if (menu != 0) new MenuInflater(Context).Inflate(menu, Menu);
		}
		public class NavigationItemSelectedEventArgs : EventArgs
		{
			private protected NavigationItemSelectedEventArgs() { }
			internal NavigationItemSelectedEventArgs(IMenuItem i) { MenuItem = i; }
			public IMenuItem MenuItem { get; }
			public bool Handled { get; set; } = true;
		}
	}
	public sealed class Snackbar : Java.Lang.Object
	{
		string text;
		private Snackbar() { }
		public static Snackbar Make(Views.View view, int resId, int duration) => Make(view, AndroidHost.String(resId), duration);
		public static Snackbar Make(Views.View view, string text, int duration)
		{
			var layout = new FrameLayout(view?.Context);
			layout.AddView(new TextView(view?.Context) { Id = AndroidHost.ResId("Id", "snackbar_text"), Text = text });
			return new Snackbar { text = text, View = layout };
		}
		/// <summary>
		/// Nothing is displayed and the duration given to Make is ignored; the text is only
		/// recorded.
		/// </summary>
		public void Show() => AndroidHost.Record(AndroidHost.Messages, text);
		public Views.View View { get; private set; }
	}
}
