// Stands in for the design support library's TabLayout (Android.Support.Design.Widget): called members only.
// Each tab is a checkable child view; selecting another tab raises TabSelected.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace Android.Support.Design.Widget
{
	public class TabLayout : LinearLayout
	{
		readonly List<Tab> tabs = new List<Tab>();
		private protected TabLayout() { }
		public TabLayout(Context context) : base(context) { }
		public event EventHandler<TabSelectedEventArgs> TabSelected;
		public virtual Tab NewTab() => new Tab(this);
		/// <summary>
		/// The first tab added is checked without raising TabSelected, while the design library's
		/// TabLayout also reports that first selection to its listeners.
		/// </summary>
		public virtual void AddTab(Tab tab) { tabs.Add(tab); AddView(tab.view); if (tabs.Count == 1) tab.view.Checked = true; }
		public virtual Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
		public virtual int TabCount => tabs.Count;
		public sealed class Tab : Java.Lang.Object
		{
			readonly TabLayout owner;
			internal readonly TabView view;
			internal Tab(TabLayout owner) { this.owner = owner; view = new TabView(this, owner.Context); }
			public int Position => owner.tabs.IndexOf(this);
			public Tab SetText(int resId) { view.Text = StandIn.AndroidHost.String(resId); return this; }
			public void Select()
			{
				if (view.Checked) return;
				foreach (var t in owner.tabs) t.view.Checked = t == this;
				owner.TabSelected?.Invoke(owner, new TabSelectedEventArgs(this));
			}
		}
		internal sealed class TabView : CompoundButton
		{
			readonly Tab tab;
			internal TabView(Tab tab, Context c) : base(c) { this.tab = tab; }
			internal override void DoClick() => tab.Select();
		}
		public class TabSelectedEventArgs : EventArgs
		{
			internal TabSelectedEventArgs(Tab tab) { Tab = tab; }
			public Tab Tab { get; }
		}
	}
}
