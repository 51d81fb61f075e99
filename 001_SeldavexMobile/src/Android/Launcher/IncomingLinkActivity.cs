/*
 * Handles view-intent links opened from outside the app, in either the custom scheme or the https
 * form declared by the intent filters above the class. OnCreate logs the link and records an
 * analytics event tagged by which scheme arrived. It then sets the static deep-linking flag on
 * LoadUriController and hands the URI to the application's controller on a thread-pool task.
 * Finally it starts LauncherActivity as a new main/launcher task and finishes itself, so this
 * transparent activity does not stay open.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile.Android.Launcher
{
	[Activity(LaunchMode = LaunchMode.SingleTask,
		Name = "com.Seldavex.SeldavexApp.IncomingLinkActivity",
		Theme = "@style/TransparentTheme")]

	// Seldavex Deep Linking
	[IntentFilter(new[] { Intent.ActionView },
		Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
		DataScheme = SeldavexScheme)]

	// Universal Linking
	[IntentFilter(new[] { Intent.ActionView },
		Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
		DataScheme = UniversalScheme,
		DataHost = HostSeldavexOnlineInternationalPattern,
		DataPathPattern = Pathviews,
		AutoVerify = true)]
	[IntentFilter(new[] { Intent.ActionView },
		Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
		DataScheme = UniversalScheme,
		DataHost = HostSeldavexOnlineInternational,
		DataPathPattern = Pathviews,
		AutoVerify = true)]
	[IntentFilter(new[] { Intent.ActionView },
		Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
		DataScheme = UniversalScheme,
		DataHost = HostSeldavexOnlineInternationalPattern,
		DataPathPattern = Viewvisualid,
		AutoVerify = true)]
	[IntentFilter(new[] { Intent.ActionView },
		Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
		DataScheme = UniversalScheme,
		DataHost = HostSeldavexOnlineInternational,
		DataPathPattern = Viewvisualid,
		AutoVerify = true)]
	public class IncomingLinkActivity : Activity
	{
		#region Constants

		private const string SeldavexScheme = "seldavex";
		private const string UniversalScheme = "https";
		private const string HostSeldavexOnlineInternational = "online.seldavex.com";
		private const string HostSeldavexOnlineInternationalPattern = "*.online.seldavex.com";
		// In intent-filter path patterns ".*" matches any run of characters, so this accepts
		// /t/<anything>/views/<anything> and the next one accepts /views/<anything>.
		private const string Pathviews = "/t/.*/views/.*";
		private const string Viewvisualid = "/views/.*";

		#endregion

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Data is null when the activity is started without a link; then only the launcher
			// hand-off below runs.
			if (Intent.Data != null)
			{
				var incomingLink = new System.Uri(Intent.Data.ToString());
				Log.Debug(this, "Incoming uri {0}", incomingLink.ToString());

				// The scheme comparison ignores case; any other scheme, which the filters limit to
				// https, is tracked as universal.
				if (incomingLink.Scheme.Equals(SeldavexScheme, System.StringComparison.OrdinalIgnoreCase))
				{
					Analytics.Instance.Track(Marker.DeepLinking, "Mode", "Seldavex");
				}
				else
				{
					Analytics.Instance.Track(Marker.DeepLinking, "Mode", "Universal");
				}

				// The flag is set before the load task is queued, so anything reading it after
				// this point, including during the launcher start below, sees it set.
				LoadUriController.IsDeepLinkingInProgress = true;
				// The task is not awaited, so OnCreate goes on to start the launcher and finish
				// without waiting for the URI to load.
				System.Threading.Tasks.Task.Run(async () =>
				{
					await SeldavexApplication.LoadUriController.LoadUriSafe(incomingLink);

				});
			}

			// Since we're not going to show LauncherActivity, make sure it gets created so that a ViewModel refresh will be triggered.
			// We need this for cold launches.
			StartActivity(GetLauncherIntent());
			Finish();
		}

		private Intent GetLauncherIntent()
		{
			var restartIntent = new Intent(this, typeof(LauncherActivity));
			restartIntent.SetFlags(ActivityFlags.NewTask);
			restartIntent.SetAction(Intent.ActionMain);
			restartIntent.AddCategory(Intent.CategoryLauncher);

			return restartIntent;
		}
	}
}
