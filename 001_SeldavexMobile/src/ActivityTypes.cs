using System;
using Seldavex.Mobile.Android.SignIn;
using Seldavex.Mobile.UI;

namespace Seldavex.Mobile
{
	/// <summary>
	/// The app's activities for ActivityTransitionManager. SheetNavigatorActivityType stays null
	/// until the sheet navigator activity exists.
	/// </summary>
	public sealed class ActivityTypes : IActivityTypes
	{
		public Type InteractiveActivityType => typeof(InteractiveActivity);

		public Type PreviewActivityType => typeof(PreviewActivity);

		public Type SheetNavigatorActivityType => null;

		public Type SignInActivityType => typeof(SlimSignInActivity);
	}
}
