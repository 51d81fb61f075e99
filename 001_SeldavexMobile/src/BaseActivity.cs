/*
 * Every activity that extends this class gets the same setup. Creation builds the root view, which
 * is an optional navigation drawer around a coordinator layout with an optional toolbar, and then
 * inflates the subclass's own layout inside it. Each resume subscribes the drawer menu handlers
 * and the shake-to-email support listener and holds them in one serial disposable, which pause
 * clears. Static state is shared by all instances: the visible activity, the last paused activity
 * type, the alert-dismissed flag and a queue of pending alerts. Alerts raised when no suitable
 * activity is visible wait in that queue until a later resume shows them.
 */
using Android.App;
using Android.Content;
using Android.Hardware;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Android;
using Seldavex.Mobile.Android.Utilities;
using Seldavex.Mobile.ViewModel;
using Seldavex.Mobile.Resources;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Seldavex.Mobile
{
	public abstract class BaseActivity : AppCompatActivity, IBaseActivityCallbacks
	{
		/// <summary>
		/// Guards resettingApp so concurrent ResetApp calls cannot both pass the check.
		/// </summary>
		private object thisLock = new object();

		/// <summary>
		/// Runs once per process, so every activity shares the same queue instance.
		/// </summary>
		static BaseActivity ()
		{
			DialogMessageQueue = new ConcurrentQueue<Tuple<string, Action>>();
		}

		protected BaseActivity()
		{
		}

		private const int EmailRequestCode = 1;
		/// <summary>
		/// Set once under thisLock and never cleared here, so ResetApp's body runs at most once per
		/// activity instance.
		/// </summary>
		private bool resettingApp;

		/// <summary>
		/// Non-null while the support alert is on screen, which stops ShowCustomerSupportAlert from
		/// stacking a second one; the dismiss and cancel handlers reset it.
		/// </summary>
		AlertDialog alertDialog;
		SensorManager sensorManager;
		Sensor sensor;
		ShakeDetector shakeDetector;
		/// <summary>
		/// Static, so a dismissal on any activity suppresses the alert on later resumes of a
		/// different activity type.
		/// </summary>
		private static bool alertDismissed = false;

		protected ISessionViewModel sessionViewModel = null;
		/// <summary>
		/// Assigning a new inner disposable disposes the previous one, so OnResume and OnPause
		/// together bound the subscriptions' lifetime to the resumed state.
		/// </summary>
		private SerialDisposable subscriptionDisposable = new SerialDisposable();

		/// <summary>
		/// Type of the activity paused most recently; OnResume compares it against its own type to
		/// decide whether to show the support alert.
		/// </summary>
		private static System.Type previousPausedActivity;

		/// <summary>
		/// Messages waiting for a visible non-launcher BaseActivity; OnResume takes at most one per
		/// resume.
		/// </summary>
		public static ConcurrentQueue<Tuple<string, Action>> DialogMessageQueue { get; }

		protected abstract int LayoutResource { get; }
		public BannerManager BannerManager { get; private set; }
		/// <summary>
		/// Set on resume and not cleared on pause, so it can point at an activity that is
		/// finishing; DisplayOrEnqueueMessage checks IsFinishing for that reason.
		/// </summary>
		public static Activity VisibleActivity { get; private set; }

		#region Action Bar/Toolbar Stuff
		protected abstract bool AppDrawerEnabled { get; }
		protected abstract bool ToolbarEnabled { get; }

		/// <summary>
		/// Sentinel for "no options menu"; it is also passed as the item id for dynamically added
		/// site-action entries.
		/// </summary>
		private const int NORESOURCE = -1;
		/// <summary>
		/// Clearing all AppBarLayout scroll flags keeps the toolbar pinned instead of scrolling
		/// off.
		/// </summary>
		private const int NOTOOLBARSCROLL = 0;

		protected Toolbar Toolbar { get; private set; }
		protected AppBarLayout AppBar { get; private set; }

		private DrawerLayout AppDrawer { get; set; }
		private NavigationView AppNavigator { get; set; }
		private View HeaderView { get; set; }
		private TextView appDrawerTitle;
		private TextView appDrawerServerTitle;
		private TextView appDrawerSiteTitle;

		/// <summary>
		/// Handlers set IsHandled to stop the default back navigation.
		/// </summary>
		public event EventHandler<BackKeyPressedEventArgs> BackKeyPressed;

		/// <summary>
		/// Bridges a .NET Action to an Android click listener; returning true marks the click as
		/// consumed.
		/// </summary>
		public class MenuItemClickListener : Java.Lang.Object, IMenuItemOnMenuItemClickListener
		{
			private Action action;

			public MenuItemClickListener(Action action)
			{
				if (action == null)
				{
					throw new ArgumentNullException("action");
				}
				this.action = action;
			}

			public bool OnMenuItemClick(IMenuItem item)
			{
				action();
				return true;
			}
		}

		/// <summary>
		/// The order matters: an open drawer takes the back press first, then subscribers, and only
		/// then the default navigation.
		/// </summary>
		public override void OnBackPressed()
		{
			if (AppDrawerEnabled && AppDrawer.IsDrawerOpen(GravityCompat.Start))
			{
				AppDrawer.CloseDrawer(GravityCompat.Start);
				return;
			}

			if (BackKeyPressed != null)
			{
				var args = new BackKeyPressedEventArgs();
				BackKeyPressed(this, args);
				if (args.IsHandled)
				{
					// "Pop" occurred in child VM, so do not perform default action
					return;
				}
			}

			base.OnBackPressed();
		}

		protected virtual int MenuResource
		{
			get { return NORESOURCE; }
		}

		protected int ActionBarIcon
		{
			set { Toolbar.SetNavigationIcon(value); }
		}

		/// <summary>
		/// The steps depend on each other: the drawer may become the root, the coordinator is
		/// either the root or the drawer's first child, and the toolbar and BannerManager need the
		/// coordinator. Only then is the subclass layout attached into the coordinator.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			var inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
			ViewGroup rootLayout = null;

			InitAppDrawer(inflater, ref rootLayout);
			InitCoordinatorLayout(inflater, ref rootLayout, out CoordinatorLayout coordinatorLayout);
			InitToolbar(inflater, coordinatorLayout);
			this.BannerManager = new BannerManager(coordinatorLayout);

			inflater.Inflate(LayoutResource, coordinatorLayout, true);

			// rootLayout is the drawer when it is enabled, otherwise the coordinator layout.
			SetContentView(rootLayout);

			SetupShakeDetector();

			InitShimConnection();
		}

		protected override void OnResume()
		{
			base.OnResume();

			Analytics.Instance.OnResume();
			VisibleActivity = this;

			// Drawer subscriptions are only built when the drawer exists, because
			// InitializeNavigationMenu dereferences AppNavigator and AppDrawer.
			var navDrawerDisposable = AppDrawerEnabled ? InitializeNavigationMenu() : Disposable.Empty;

			var customerSupportDisposable = Disposable.Empty;

			if (FeatureFlags.CustomerSupportEnabled)
			{
				sensorManager.RegisterListener(shakeDetector, sensor, SensorDelay.Ui);
				customerSupportDisposable = Disposable.Create(() => sensorManager.UnregisterListener(shakeDetector));

				// The alert shows on the first resume ever, on re-resuming the same activity type,
				// or on any resume if it has never been dismissed. For example, going from A to B
				// after dismissing skips it, while resuming A after A's own pause shows it.
				if (previousPausedActivity == null || previousPausedActivity == this.GetType() || !alertDismissed)
				{
					ShowCustomerSupportAlert();
				}
			}

			// Replacing the inner disposable tears down any set left over from a previous resume.
			subscriptionDisposable.Disposable = new CompositeDisposable(navDrawerDisposable, customerSupportDisposable);

			// The launcher is excluded, so queued messages wait for the first real screen.
			if (DialogMessageQueue.Count > 0 && this.GetType() != typeof(Android.Launcher.LauncherActivity))
			{
				Tuple<string, Action> tuple = null;
				if (DialogMessageQueue.TryDequeue(out tuple))
				{
					ShowAlert(tuple.Item1, tuple.Item2);
				}
			}
		}

		/// <summary>
		/// The returned composite stops all drawer subscriptions and removes the dynamically added
		/// site-actions group, so the next resume can re-add the actions without duplicates.
		/// </summary>
		private IDisposable InitializeNavigationMenu()
		{
			// Catch sits inside SelectMany, so a failure opening help for one message is swallowed
			// without ending the outer subscription.
			var menuActionViewDisposable = MessageManager.Singleton
						.GetObservable<OpenHelpMessage>()
						.SelectMany(message => Observable.Start(OnOpenHelpSelected)
															.Catch((Exception exception) => Observable.Empty<Unit>()))
						.Subscribe();

			// With no session view model the list is empty. A failed load produces no items, so
			// the menu simply lacks site actions.
			var menuActionDisposable = Observable.FromAsync(() => sessionViewModel != null
																? sessionViewModel.SiteActionsViewModel.GetActions()
																: Task.FromResult<IReadOnlyList<ISelectAction>>(new ISelectAction[0]))
							.Catch((Exception exception) => Observable.Empty<IReadOnlyList<ISelectAction>>())
								.Select((actions) =>
								{
									// The disabled "actions" header is added only when at least
									// one action exists.
									if (actions.Any())
									{
										var header = AppNavigator.Menu.Add(Resource.Id.app_menu_server_site_actions_group, NORESOURCE, 0, GetString(Resource.String.actions));
										header?.SetEnabled(false);
									}
									// Each item is cast to the concrete SelectAction type inside
									// the loop.
									foreach (SelectAction sessionAction in actions)
									{
										AppNavigator.Menu.Add(Resource.Id.app_menu_server_site_actions_group, NORESOURCE, 0, sessionAction.Caption)
													.SetOnMenuItemClickListener(new MenuItemClickListener(() =>
													{
														// Don't await async action because we want the nav drawer close animation to play.
														var ignored = Task.Run(async () =>
														{
															try
															{
																await sessionAction.Execute();
															}
															catch (ClientException e)
															{
																var banner = BannerManager.CreateBanner(ClientExceptionErrorCodeMapper.MapErrorCodeToErrorMessage(e.ErrorCode));
																banner.Show();
															}
														});
														AppDrawer.CloseDrawers();
													}));
									}
									return Unit.Default;
								})
									.Subscribe();

			var navItemSelected = Observable.FromEventPattern<NavigationView.NavigationItemSelectedEventArgs>(
				handlerToAdd => AppNavigator.NavigationItemSelected += handlerToAdd,
				handlerToRemove => AppNavigator.NavigationItemSelected -= handlerToRemove);

			// Declared per call and captured by the handler, so a second selection that arrives
			// while SignOut or OpenHelp is still awaiting is ignored. finally resets it even if
			// those throw.
			bool isHandlingNavItemSelection = false;
			var navItemSelectedDisposable = navItemSelected.Subscribe(async (eventPattern) =>
			{
				if (isHandlingNavItemSelection)
				{
					return;
				}
				isHandlingNavItemSelection = true;

				try
				{
					switch (eventPattern.EventArgs.MenuItem.ItemId)
					{
						case Resource.Id.app_menu_sign_out:
							await sessionViewModel.SignOut();
							break;
						case Resource.Id.app_menu_settings:
							OnSettingsSelected();
							break;
						case Resource.Id.app_menu_open_help:
							await sessionViewModel.OpenHelp();
							break;
						case Resource.Id.app_menu_send_feedback:
							OnSendFeedbackSelected();
							break;
					}
					// The drawer closes after any handled or unrecognised item id.
					AppDrawer.CloseDrawers();
				}
				finally
				{
					isHandlingNavItemSelection = false;
				}
			});

			var cleanupDisposable = Disposable.Create(() => { AppNavigator.Menu.RemoveGroup(Resource.Id.app_menu_server_site_actions_group); });
			return new CompositeDisposable(menuActionViewDisposable, navItemSelectedDisposable, menuActionDisposable, cleanupDisposable);
		}

		/// <summary>
		/// sessionViewModel is read here during OnCreate, so a subclass must assign it before
		/// calling base.OnCreate when the drawer is enabled. rootLayout is still null, so Inflate
		/// returns the drawer unattached and it becomes the new root.
		/// </summary>
		private void InitAppDrawer(LayoutInflater inflater, ref ViewGroup rootLayout)
		{
			if (AppDrawerEnabled)
			{
				this.Title = sessionViewModel.ServerName;

				AppDrawer = inflater.Inflate(Resource.Layout.navigation_drawer, rootLayout) as DrawerLayout;
				AppNavigator = AppDrawer.FindViewById<NavigationView>(Resource.Id.navigation_drawer_navigation_view);
				HeaderView = AppNavigator.GetHeaderView(0);
				rootLayout = AppDrawer;

				appDrawerTitle = HeaderView.FindViewById<TextView>(Resource.Id.navigation_drawer_header_title);
				appDrawerServerTitle = AppNavigator.GetHeaderView(0).FindViewById<TextView>(Resource.Id.navigation_drawer_header_server);
				appDrawerSiteTitle = AppNavigator.GetHeaderView(0).FindViewById<TextView>(Resource.Id.navigation_drawer_header_site);
				appDrawerTitle.Text = sessionViewModel.UserName;
				appDrawerServerTitle.Text = sessionViewModel.ServerName;
				// The site name is shown prefixed with a colon, following the server name.
				appDrawerSiteTitle.Text = ": " + sessionViewModel.SiteName;
			}
		}

		private void InitCoordinatorLayout(LayoutInflater inflater, ref ViewGroup rootLayout, out CoordinatorLayout coordinatorLayout)
		{
			// Inflated with no parent; the caller decides whether it is the root or a drawer
			// child.
			coordinatorLayout = inflater.Inflate(Resource.Layout.coordinator_layout, null) as CoordinatorLayout;
			if (AppDrawer == null)
			{
				rootLayout = coordinatorLayout;
			}
			else
			{
				// Index 0 places the main content before the NavigationView, which is the child
				// order DrawerLayout expects.
				AppDrawer.AddView(coordinatorLayout, 0);
			}
		}

		private void InitToolbar(LayoutInflater inflater, CoordinatorLayout coordinatorLayout)
		{
			if (ToolbarEnabled)
			{
				AppBar = coordinatorLayout.FindViewById<AppBarLayout>(Resource.Id.coordinator_layout_appbar);

				// Inflated with AppBar as the parent but not attached, so its LayoutParameters are
				// AppBarLayout.LayoutParams; it is then added explicitly.
				Toolbar = inflater.Inflate(Resource.Layout.toolbar, AppBar, false) as Toolbar;
				AppBar.AddView(Toolbar);

				var appBarLayoutParams = Toolbar.LayoutParameters as AppBarLayout.LayoutParams;
				if (!FeatureFlags.ScrollAwayEnabled && appBarLayoutParams != null)
				{
					appBarLayoutParams.ScrollFlags = NOTOOLBARSCROLL;
				}

				SetSupportActionBar(Toolbar);

				SupportActionBar.SetHomeButtonEnabled(true);
				SupportActionBar.SetDisplayHomeAsUpEnabled(true);
				SupportActionBar.SetHomeActionContentDescription("Navigate up");
				if (AppDrawerEnabled)
				{
					// With the drawer enabled the up arrow is replaced by a menu icon, and
					// OnOptionsItemSelected opens the drawer on tap.
					SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_menu);
				}
			}
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			// Subclasses that don't override MenuResource get no inflated options menu.
			if (MenuResource != NORESOURCE)
			{
				MenuInflater.Inflate(MenuResource, menu);
			}
			return base.OnCreateOptionsMenu(menu);
		}

		public override void OnLowMemory()
		{
			Analytics.Instance.Track(Marker.MemoryWarning, "Activity", this.GetType().FullName);

			base.OnLowMemory();
		}

		/// <summary>
		/// Allows the sub-class to be notified when a fragment was shown by the view-model.
		/// </summary>
		/// <param name="fragmentType">Fragment type that should be displayed.</param>
		public virtual void OnFragmentResumed(Type fragmentType)
		{ }

		/// <summary>
		/// Disposing the serial disposable also disposes whatever resume subscriptions it currently
		/// holds.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				subscriptionDisposable.Dispose();
			}

			base.Dispose(disposing);
		}

		protected override void OnPause()
		{
			Analytics.Instance.OnPause();
			// Setting null disposes the resume subscriptions and unregisters the shake listener.
			subscriptionDisposable.Disposable = null;
			previousPausedActivity = this.GetType();
			base.OnPause();
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			if (requestCode == EmailRequestCode)
			{
				// typeof(string) matches no activity type, so after returning from the email
				// chooser the support alert reappears only if it was never dismissed.
				previousPausedActivity = string.Empty.GetType();
				Analytics.Instance.Track(Marker.OnActivityResult, "Result", resultCode.ToString());
			}
			base.OnActivityResult(requestCode, resultCode, data);
		}

		private void InitShimConnection()
		{

		}

		#endregion

		#region Toolbar / Nav Menu Helpers
		/// <summary>
		/// Usable only when ToolbarEnabled, since AppBar is assigned only in InitToolbar.
		/// </summary>
		protected View AddViewToToolbar(int resId)
		{
			var inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
			var actionBarView = inflater.Inflate(resId, AppBar, attachToRoot: false);
			AppBar.AddView(actionBarView);
			return actionBarView;
		}

		public void ShowToolbar()
		{
			if (ToolbarEnabled && Toolbar != null)
			{
				Toolbar.Visibility = ViewStates.Visible;
			}
		}

		public void HideToolbar()
		{
			if (ToolbarEnabled && Toolbar != null)
			{
				Toolbar.Visibility = ViewStates.Gone;
			}
		}

		protected void SetDrawerUserName(string userName)
		{
			// Guarded because appDrawerTitle exists only when the drawer was built.
			if (AppDrawerEnabled)
			{
				appDrawerTitle.Text = userName;
			}
		}

		public void OnSignOutSelected()
		{
			Analytics.Instance.Publish.OnLogout();
		}


		protected void OnSettingsSelected()
		{
			var intent = new Intent(this, typeof(SettingsActivity));
			StartActivity(intent);
		}

		protected void OnOpenHelpSelected()
		{
			var uriString = HelpSystemUriFactory.UriForHelpLink(HelpSystemUriFactory.HelpLink.MainHelp);

			var uri = global::Android.Net.Uri.Parse(uriString);
			var intent = new Intent(Intent.ActionView, uri);
			StartActivity(intent);
		}

		protected void OnSendFeedbackSelected()
		{
			var uri = global::Android.Net.Uri.Parse("https://docs.google.com/forms/d/FEEDBACK_FORM_ID/viewform");
			var intent = new Intent(Intent.ActionView, uri);
			StartActivity(intent);
		}

		/// <summary>
		/// Without a drawer the home button calls the base back handler directly, which skips this
		/// class's OnBackPressed override and so never raises BackKeyPressed.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			var id = item.ItemId;
			if (id == global::Android.Resource.Id.Home)
			{
				if (AppDrawerEnabled)
				{
					AppDrawer.OpenDrawer(GravityCompat.Start);
				}
				else
				{
					base.OnBackPressed();
				}
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		#endregion

		#region Customer Support

		/// <summary>
		/// The listener is registered and unregistered per resume in OnResume when customer support
		/// is enabled.
		/// </summary>
		private void SetupShakeDetector()
		{
			sensorManager = (SensorManager)GetSystemService(Context.SensorService);
			sensor = sensorManager.GetDefaultSensor(SensorType.Accelerometer);

			shakeDetector = new ShakeDetector();
			shakeDetector.Shaked += (object sender) =>
			{
				ShowSupportEmail();
			};
		}

		/// <summary>
		/// Requested with EmailRequestCode so OnActivityResult can recognise the return from the
		/// chooser.
		/// </summary>
		private void ShowSupportEmail()
		{
			if (FeatureFlags.CustomerSupportEnabled)
			{
				Intent email = new Intent(Intent.ActionSend);

				email.SetType("message/rfc822");

				email.PutExtra(Intent.ExtraEmail, new string[] { CustomerSupportHandler.GetCustomerSupportEmailRecipient() });
				email.PutExtra(Intent.ExtraSubject, CustomerSupportHandler.GetCustomerSupportEmailSubject());

				Context context = this.ApplicationContext;
				string versionName = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
				// Builds "OS release, app version" and passes it to the email composer along with
				// the device model.
				var stringBuilder = new StringBuilder(Build.VERSION.Release).Append(", ").Append(versionName);
				var emailBodyText = CustomerSupportHandler.ComposeCustomerSupportEmail(Build.Model, stringBuilder.ToString());

				email.PutExtra(Intent.ExtraText, emailBodyText);

				TryAddEmailAttachment(email);

				StartActivityForResult(Intent.CreateChooser(email, this.Resources.GetString(Resource.String.email_chooser)), EmailRequestCode);
			}
		}

		/// <summary>
		/// Writes the collected log events to the external cache as UTF-8 and attaches the file.
		/// Any failure is logged, and the email is then sent without an attachment.
		/// </summary>
		private void TryAddEmailAttachment(Intent email)
		{
			try
			{
				var path = ExternalCacheDir.AbsolutePath;

				if (!System.IO.Directory.Exists(path))
				{
					System.IO.Directory.CreateDirectory(path);
				}

				var logPath = System.IO.Path.Combine(path, CustomerSupportHandler.DeviceLogName);

				using (var stream = System.IO.File.Create(logPath))
				{
					byte[] bytes = (new UTF8Encoding(true)).GetBytes(CustomerSupportHandler.GetLogEvents());

					stream.Write(bytes, 0, bytes.Length);
					stream.Close();
				}

				using (var file = new Java.IO.File(logPath))
				{
					// From API level 24 on, file URIs shared with other apps must be content URIs
					// from a FileProvider plus a read grant; older levels use a plain file URI.
					if ((int)Build.VERSION.SdkInt >= 24)
					{
						var authority = $"{Application.PackageName}.fileprovider";

						using (var uri = global::Android.Support.V4.Content.FileProvider.GetUriForFile(BaseContext, authority, file))
						{
							email.AddFlags(ActivityFlags.GrantReadUriPermission);
							email.PutExtra(Intent.ExtraStream, uri);
						}
					}
					else
					{
						using (var uri = global::Android.Net.Uri.FromFile(file))
						{
							email.PutExtra(Intent.ExtraStream, uri);
						}
					}
				}
			}
			catch (Exception e)
			{
				Log.Error(this, "Failed to attach device log: {0}", e);
			}
		}

		/// <summary>
		/// Dismissing or cancelling both clear alertDialog and set the shared alertDismissed flag,
		/// which governs later resumes.
		/// </summary>
		private void ShowCustomerSupportAlert()
		{
			if (FeatureFlags.CustomerSupportEnabled && alertDialog == null)
			{
				using (AlertDialog.Builder builder = new AlertDialog.Builder(this))
				{
					builder.SetTitle(Strings.CustomerSupportOnTitle);
					builder.SetMessage(this.Resources.GetString(Resource.String.customer_support_alert_message));
					builder.SetNegativeButton(Strings.CustomerSupportOnDismissButton, (sender, evt) =>
					{
						alertDialog = null;
						alertDismissed = true;
					});
					alertDialog = builder.Create();
					alertDialog.SetOnCancelListener(new DialogOnCancelListener(() =>
					{
						alertDialog = null;
						alertDismissed = true;
					}));
					alertDialog.Show();
				}
			}
		}
		#endregion

		#region Single Button Alert
		/// <summary>
		/// A null okAction becomes a no-op so the button handler can always invoke it. The message
		/// is queued when no usable activity is visible.
		/// </summary>
		public static void DisplayOrEnqueueMessage(string message, Action okAction = null)
		{
			var currentActivity = VisibleActivity as BaseActivity;
			okAction = okAction ?? (() => { });
			if (currentActivity != null && currentActivity.GetType() != typeof(Android.Launcher.LauncherActivity) && !currentActivity.IsFinishing)
			{
				currentActivity.ShowAlert(message, okAction);
			}
			else
			{
				DialogMessageQueue.Enqueue(Tuple.Create(message, okAction));
			}
		}

		void ShowAlert(string message, Action okAction)
		{
			// The builder uses VisibleActivity rather than this as its context.
			var alert = new AlertDialog.Builder(VisibleActivity).SetPositiveButton(Strings.OkButtonTitle, (sender, e) => okAction())
																.SetMessage(message)
																.Create();

			alert.Show();
		}
		#endregion

		#region IBaseActivityCallbacks implementation

		string IBaseActivityCallbacks.Title
		{
			get { return Title; }
			set { Title = value; }
		}
		#endregion

		public void ResetApp()
		{
			lock (thisLock)
			{
				if (resettingApp)
				{
					return;
				}
				resettingApp = true;
			}

			// Only the first caller reaches this point.
			Analytics.Instance.Track(Marker.ResetApp, new Dictionary<string, string> { { "ActivityName", this.GetType().Name } });

			var intent = new Intent(this, typeof(Android.Launcher.LauncherActivity));
			// ClearTask with NewTask clears the whole back stack and starts the launcher as the
			// root of a fresh task.
			intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
			StartActivity(intent);
		}
	}
}
