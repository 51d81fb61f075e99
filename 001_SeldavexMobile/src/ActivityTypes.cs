/*
 * Maps each activity role that ActivityTransitionManager asks for to this app's concrete activity
 * class, with sign-in handled by SlimSignInActivity.
 */
using System;
using Seldavex.Mobile.Android.SignIn;
using Seldavex.Mobile.UI;

namespace Seldavex.Mobile
{
	/// <summary>
	/// The app's activities for ActivityTransitionManager.
	/// </summary>
	public sealed class ActivityTypes : IActivityTypes
	{
		public Type InteractiveActivityType => typeof(InteractiveActivity);

		public Type PreviewActivityType => typeof(PreviewActivity);

		public Type SheetNavigatorActivityType => typeof(SheetNavigatorActivity);

		public Type SignInActivityType => typeof(SlimSignInActivity);
	}
}
