/*
 * Splash-themed, portrait-only entry activity with no app drawer or toolbar. When it is created in
 * a task it is not the root of, it finishes at once, so it only stays as a task's first activity.
 * Each time it resumes, it asks the application to run its slim-auth initialisation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Android.Launcher
{
	[Activity(MainLauncher = true, Theme = "@style/SplashTheme", ScreenOrientation = ScreenOrientation.Portrait, Name = "com.Seldavex.SeldavexApp.LauncherActivity")]
	public class LauncherActivity : BaseActivity
	{
		protected override int LayoutResource
		{
			get { return Resource.Layout.launcher_activity; }
		}

		protected override bool AppDrawerEnabled { get { return false; } }

		protected override bool ToolbarEnabled { get { return false; } }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Finishing and returning here skips any further setup for a copy that was started on
			// top of an existing task.
			if (IsTaskRoot == false)
			{
				Finish();
				return;
			}
		}

		protected override void OnResume()
		{
			base.OnResume();

			(Application as SeldavexApplication).InitializeAppWithSlimAuth();
		}

		protected override void OnStop()
		{
			base.OnStop();
		}
	}
}
