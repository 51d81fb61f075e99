/*
 * Lets a menu item's click be handled by a plain Action, by wrapping the Action in a Java listener
 * object.
 */
using System;
using Android.Views;

namespace Seldavex.Mobile
{
	public static class MenuItemExtensions
	{
		private class OnMenuItemClickListener : Java.Lang.Object, IMenuItemOnMenuItemClickListener
		{
			private Action handler;

			public OnMenuItemClickListener(Action handler)
			{
				this.handler = handler;
			}

			public bool OnMenuItemClick(IMenuItem item)
			{
				handler?.Invoke();

				// Returning true marks the click as consumed, even when handler is null and
				// nothing runs.
				return true;
			}
		}

		public static void SetOnMenuItemClickDelegate(this IMenuItem menuItem, Action handler)
		{
			menuItem.SetOnMenuItemClickListener(new OnMenuItemClickListener(handler));
		}
	}
}
