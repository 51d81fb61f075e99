/*
 * Static helpers that show or hide the on-screen keyboard through the InputMethodManager obtained
 * from the given context.
 */
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;

namespace Seldavex.Mobile.Android.Utilities
{
	public class SoftKeyboard
	{
		public static void HideKeyboard(Context context, View view)
		{
			InputMethodManager inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
			// Hiding goes by the view's window token, so any view in that window can be passed;
			// flag 0 sets no hide restrictions.
			inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
		}

		public static void ShowKeyboardAndRequestFocus(Context context, View view)
		{
			// Focus is requested first because ShowSoftInput acts on the view that currently holds
			// input focus.
			view.RequestFocus();
			InputMethodManager inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
			inputMethodManager.ShowSoftInput(view, ShowFlags.Implicit);
		}
	}
}
