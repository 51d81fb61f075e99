/*
 * Drives the sign-in screens from one single-task activity. Every action except dismissal loads a
 * view model from ViewModelStore, using the key in the intent extras, and stores it in a field. It
 * then shows the matching screen, a fragment in most cases. An existing fragment found by tag is
 * popped back to and handed the new view model. Otherwise a new fragment goes on the back stack
 * and later pulls its view model through the container getters. While the activity is started,
 * errors from the application's authentication error stream appear as banners.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Microsoft.AppCenter.Crashes;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.UI;
using Seldavex.Mobile.ViewModel;
using Seldavex.Mobile.Domain;
using Analytics = Microsoft.AppCenter.Analytics.Analytics;
using Activity = Android.App.Activity;
using Microsoft.AppCenter.Analytics;
using Seldavex.Mobile.Resources;
using System.Reactive.Disposables;

namespace Seldavex.Mobile.Android.SignIn
{
    /// <summary>
    /// SingleTask launch mode sends an intent for an already running instance to OnNewIntent
    /// instead of creating a second activity. Each filter registers one action that InitializeUI
    /// switches on.
    /// </summary>
    [Activity(LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask)]
    [IntentFilter(new[] {Intents.ActionChooseServer}, Categories = new[] {"android.intent.category.DEFAULT"})]
    [IntentFilter(new[] {Intents.ActionLocalAuth}, Categories = new[] {"android.intent.category.DEFAULT"})]
    [IntentFilter(new[] {Intents.ActionSamlAuth}, Categories = new[] {"android.intent.category.DEFAULT"})]
    [IntentFilter(new[] {Intents.ActionHiddenSamlAuth}, Categories = new[] {"android.intent.category.DEFAULT"})]
    [IntentFilter(new[] {Intents.ActionSelectSite }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] {Intents.ActionDismissAuth}, Categories = new[] {"android.intent.category.DEFAULT"})]
    [IntentFilter(new[] { Intents.ActionPromptSiteSamlUsername }, Categories = new[]
    {
        "android.intent.category.DEFAULT"
    })]
    public class SlimSignInActivity
        : BaseActivity, ISlimChooseServerFragmentContainer, IResettableFragmentContainer, ISlimLocalAuthFragmentContainer,
            ISlimSamlAuthFragmentContainer, ISlimHiddenSamlAuthFragmentContainer, ISlimChooseSiteFragmentContainer
    {
        // Set when a choose-server intent is processed and read back by the server fragment. Reset
        // cancels it and sets it to null.
        public SlimServerPortalConnectionViewModel ServerPortalConnectionViewModel { get; private set; }
        // InitializeUI fills each of these fields for its own action just before that action's
        // screen is presented. Each stays null until its action has arrived.
        private SiteSelectionViewModel siteSelectionViewModel;
        private SamlAuthenticationViewModel samlAuthenticationViewModel;
        private SamlAuthenticationViewModel hiddenSamlAuthenticationViewModel;
        private SiteSamlUsernameViewModel siteSamlUsernameViewModel;
        private LocalAuthenticationViewModel authenticationViewModel;
        // Holds the current error subscription. Assigning a new Disposable disposes the previous
        // one, so each OnStart replaces the subscription rather than adding one.
        private SerialDisposable errorDisposable = new SerialDisposable();

        protected override int LayoutResource
        {
            get { return Resource.Layout.sign_in_activity; }
        }

        protected override bool AppDrawerEnabled
        {
            get { return false; }
        }

        protected override bool ToolbarEnabled
        {
            get { return true; }
        }

        protected override int MenuResource
        {
            get { return Resource.Menu.sign_in_menu; }
        }

        // The server, local, SAML and hidden SAML presenters hide this layout. The site selector
        // and the username dialog leave its visibility as it is.
        private LinearLayout progressBarRootLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Looked up before InitializeUI runs, because the presenters it calls set this
            // layout's visibility.
            progressBarRootLayout = FindViewById<LinearLayout>(Resource.Id.sign_in_activity_progress_root);
            CustomizeToolbar();

            // Only a fresh creation processes the launching intent and adds the gallery button.
            // After recreation from saved state, neither step is repeated.
            if (savedInstanceState == null)
            {
                InitializeUI(this.Intent);

                if (FeatureFlags.GalleryButtonEnabled)
                {
                    SetUpGalleryButton();
                }
            }
        }

        // With SingleTask launch mode, later sign-in actions land here. The new intent is passed
        // in directly because the Intent property still holds the original one.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            InitializeUI(intent);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The subscription lives only between OnStart and OnStop, so banners appear only on a
            // started screen.
            errorDisposable.Disposable = SetupErrorHandling(SeldavexApplication.AuthenticationErrorsObserable);
        }
        
        protected override void OnStop()
        {
            // Disposes just the current subscription and leaves the SerialDisposable ready for the
            // next OnStart to assign another.
            errorDisposable.Disposable.Dispose();
            base.OnStop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Final release: disposing the SerialDisposable itself also disposes any
                // subscription it still holds.
                errorDisposable.Dispose();
            }
            base.Dispose(disposing);
        }

        // Maps an intent action to a screen, and every action except dismissal expects a view
        // model store key in the extras. The field is assigned before the presenter runs. That way
        // a reused fragment receives the new view model through its update method, and a newly
        // created one finds it through the getters. An action not listed in the switch leaves the
        // screen unchanged.
        private void InitializeUI(Intent intent)
        {
            Log.Debug("SlimSignInActivity", "Showing SlimAuth version of sign in screen");

            switch (intent.Action)
            {
                case Intents.ActionChooseServer:
                    {
                        var viewModelKey = intent.Extras.GetString(IntentParams.ViewModelStoreKey);
                        ServerPortalConnectionViewModel =
                            ViewModelStore.Load<SlimServerPortalConnectionViewModel>(viewModelKey, true);

                        PresentServerSelector();
                        break;
                    }
                case Intents.ActionLocalAuth:
                    {
                        var viewModelKey = intent.Extras.GetString(IntentParams.ViewModelStoreKey);
                        authenticationViewModel =
                            ViewModelStore.Load<LocalAuthenticationViewModel>(viewModelKey, true);

                        PresentLocalAuth();
                        break;
                    }
                case Intents.ActionSelectSite:
                    {
                        var viewModelKey = intent.Extras.GetString(IntentParams.ViewModelStoreKey);
                        siteSelectionViewModel =
                            ViewModelStore.Load<SiteSelectionViewModel>(viewModelKey, true);

                        PresentSiteSelector();
                        break;
                    }
                case Intents.ActionSamlAuth:
                    {
                        var viewModelKey = intent.Extras.GetString(IntentParams.ViewModelStoreKey);
                        samlAuthenticationViewModel =
                           ViewModelStore.Load<SamlAuthenticationViewModel>(viewModelKey, true);

                        PresentSamlAuth();
                        break;
                    }
                case Intents.ActionHiddenSamlAuth:
                    {
                        var viewModelKey = intent.Extras.GetString(IntentParams.ViewModelStoreKey);
                        hiddenSamlAuthenticationViewModel =
                            ViewModelStore.Load<SamlAuthenticationViewModel>(viewModelKey, true);

                        PresentHiddenSamlAuth();
                        break;
                    }
                // Closes the activity without loading any view model.
                case Intents.ActionDismissAuth:
                    {
                        Finish();
                        break;
                    }
                // Unlike the other actions, this shows a dialog over the current screen instead of
                // swapping fragments.
                case Intents.ActionPromptSiteSamlUsername:
                    {
                        var viewModelKey = intent.Extras.GetString(IntentParams.ViewModelStoreKey);
                        siteSamlUsernameViewModel =
                            ViewModelStore.Load<SiteSamlUsernameViewModel>(viewModelKey, true);

                        PresentSiteSamlUsernameDialog();
                        break;
                    }
            }
        }

        // The logo takes the place of the cleared title, and no up arrow is shown.
        private void CustomizeToolbar()
        {
            // Set toolbar logo
            Toolbar.SetLogo(Resource.Drawable.seldavex_appbar_logo);
            SupportActionBar.Title = "";
            SupportActionBar.SetDisplayHomeAsUpEnabled(false);

            // Elevation can only be set from API 21 on; setting it to zero removes the app bar's
            // shadow.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                AppBar.Elevation = 0;
        }

        // Help, settings and feedback are handled here and reported as consumed by returning true.
        // Any other item goes to the base activity.
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.sign_in_menu_help:
                    OnOpenHelpSelected();
                    return true;
                case Resource.Id.sign_in_menu_settings:
                    OnSettingsSelected();
                    return true;
                case Resource.Id.sign_in_menu_send_feedback:
                    OnSendFeedbackSelected();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        // Fragments report themselves here when they resume. The toolbar is shown for the server
        // chooser and hidden for every other fragment type.
        public override void OnFragmentResumed(Type fragmentType)
        {
            if (fragmentType == typeof(SlimChooseServerFragment))
            {
                ShowToolbar();
            }
            else
            {
                HideToolbar();
            }
        }

        // Adds a white-text button to the toolbar that opens the gallery. Its ContentDescription
        // gives it a fixed identifier.
        private void SetUpGalleryButton()
        {
            Button galleryButton = new Button(this);
            galleryButton.Text = Resources.GetString(Resource.String.gallery_button);
            galleryButton.SetTextColor(Color.White);
            galleryButton.ContentDescription = "buttonOpenGallery";
            Toolbar.AddView(galleryButton);

            galleryButton.Click += (o, e) =>
            {
                OpenGallery();
            };
        }

        // Enters the gallery as if sign-in had succeeded. A session view model is built pointing
        // at localhost, with an all-null authentication result and the default interactive
        // capabilities. It is named after the gallery and sent, with the gallery metadata
        // repository, as a SignInSucceededCommand through the mediator.
        private void OpenGallery()
        {
            var serverMetadataRepository = GalleryServerMetadataRepositoryFactory.GetGalleryServerMetadataRepository(this);

            var sessionViewModel = new SessionViewModel(new ServerUri("localhost"), null,
                new AuthenticationResult(null, null, null),
                InteractiveViewCapabilitiesFactory.DefaultCapabilitiesInstance, null, null);
            sessionViewModel.ServerName = Strings.GalleryName;

            SeldavexApplication.Mediator.Handle(new SignInSucceededCommand(
                serverMetadataRepository,
                sessionViewModel,
                new ActivityTransitionContext(this), false));
        }

        // Returns the subscription so OnStart can store it in errorDisposable. Items are moved to
        // the main thread because banners touch views. Holders already marked observed are
        // skipped, and each new one is marked before its banner is created.
        private IDisposable SetupErrorHandling(IObservable<ExceptionHolder> errors)
        {
            return errors
                .ObserveOnMainThread()
                .Subscribe(error =>
                {
                    if (!error.Observed)
                    {
                        error.MarkAsObserved();

                        var exception = error.Exception as ClientException;
                        // Non-client exceptions show their own message, for example an
                        // IOException's text, and so do client exceptions whose code is
                        // UseAlertDialog. For any other client error code,
                        // ClientExceptionErrorCodeMapper turns the code into a message.
                        if (exception == null || exception.ErrorCode == ClientErrorCode.UseAlertDialog)
                        {
                            this.BannerManager.CreateBanner(error.Exception.Message, 6500).Show();
                        }
                        else
                        {
                            this.BannerManager.CreateBanner(ClientExceptionErrorCodeMapper.MapErrorCodeToErrorMessage(exception.ErrorCode), 6500).Show();
                        }
                    }
                });
        }

        // Container reset for the sign-in fragments. A null name with the Inclusive flag pops
        // every back stack entry. The connection view model is then cancelled and dropped before
        // the base ResetApp runs.
        public void Reset()
        {
            SupportFragmentManager.PopBackStack(null, (int) PopBackStackFlags.Inclusive);

            if (ServerPortalConnectionViewModel != null)
            {
                ServerPortalConnectionViewModel.Cancel();
                ServerPortalConnectionViewModel = null;
            }
            ResetApp();
        }

        // After the base pops the top fragment, an empty back stack would leave nothing to show,
        // so the activity finishes instead.
        public override void OnBackPressed()
        {
            base.OnBackPressed();

            // This was the only fragment in the stack
            if (SupportFragmentManager.BackStackEntryCount == 0)
            {
                Finish();
            }
        }

        // The dialog's buttons exist only once it is shown, so this show listener sets their
        // ContentDescription identifiers. A dialog of any other type is left untouched.
        private class SiteSamlUsernameDialogButtonsDecorator : Java.Lang.Object, IDialogInterfaceOnShowListener
        {
            public void OnShow(IDialogInterface dialog)
            {
                // Set custom properties on the buttons in our dialog
                var alertDialog = dialog as global::Android.Support.V7.App.AlertDialog;

                if (alertDialog != null)
                {
                    var positiveButton = alertDialog.GetButton((int)DialogButtonType.Positive);
                    var negativeButton = alertDialog.GetButton((int)DialogButtonType.Negative);

                    positiveButton.ContentDescription = "siteSamlUsernameDialogOkButtonId";
                    negativeButton.ContentDescription = "siteSamlUsernameDialogCancelButtonId";
                }
            }
        }

        private void PresentServerSelector()
        {
            // Some fragment types take a while to load and the loading bar at the top could cause user to flash content
            // Tying the loading bar visibility to the fragment is the only way to prevent this flash.
            progressBarRootLayout.Visibility = ViewStates.Gone;
            
            SlimChooseServerFragment chooseServerFragment =
                SupportFragmentManager.FindFragmentByTag("SlimChooseServerFragment") as SlimChooseServerFragment;

            // No server fragment exists yet, so one is created with RetainInstance and put in
            // place of the container's content on the back stack. RetainInstance keeps the object
            // across configuration changes. CommitAllowingStateLoss lets the commit run even after
            // the activity state has been saved.
            if (chooseServerFragment == null)
            {
                chooseServerFragment = new SlimChooseServerFragment();
                chooseServerFragment.RetainInstance = true;
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.sign_in_activity_fragment_layout, chooseServerFragment, "SlimChooseServerFragment")
                    .AddToBackStack("SlimChooseServerFragment")
                    .CommitAllowingStateLoss();

                // Destroy any existing activities
                if (BaseActivity.VisibleActivity != null)
                {
                    BaseActivity.VisibleActivity.Finish();
                }
            }
            else
            {
                // Flag 0 pops only the entries above this named entry and keeps the fragment
                // itself on top. The fragment is then given the connection view model just loaded.
                SupportFragmentManager.PopBackStack("SlimChooseServerFragment", 0);
                chooseServerFragment.UpdateConnectionViewModel(ServerPortalConnectionViewModel);
            }
        }
        
        // Same find-or-create pattern for the local sign-in fragment. A new instance reads its
        // view model through GetLocalAuthenticationViewModel.
        private void PresentLocalAuth()
        {
            progressBarRootLayout.Visibility = ViewStates.Gone;
            
            var localAuthFragment =
                SupportFragmentManager.FindFragmentByTag("SlimLocalAuthFragment") as SlimLocalAuthFragment;

            if (localAuthFragment == null)
            {
                localAuthFragment = new SlimLocalAuthFragment();
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.sign_in_activity_fragment_layout, localAuthFragment, "SlimLocalAuthFragment")
                    .AddToBackStack("SlimLocalAuthFragment")
                    .CommitAllowingStateLoss();
            }
            else
            {
                SupportFragmentManager.PopBackStack("SlimLocalAuthFragment", 0);
                localAuthFragment.UpdateAuthenticationViewModel(authenticationViewModel);
            }
        }
        
        // Same pattern for the SAML fragment, which reads its view model through
        // GetSamlAuthenticationViewModel when created.
        private void PresentSamlAuth()
        {
            progressBarRootLayout.Visibility = ViewStates.Gone;
            
            var samlAuthFragment =
                SupportFragmentManager.FindFragmentByTag("SlimSamlAuthFragment") as SlimSamlAuthFragment;

            if (samlAuthFragment == null)
            {
                samlAuthFragment = new SlimSamlAuthFragment();
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.sign_in_activity_fragment_layout, samlAuthFragment, "SlimSamlAuthFragment")
                    .AddToBackStack("SlimSamlAuthFragment")
                    .CommitAllowingStateLoss();
            }
            else
            {
                SupportFragmentManager.PopBackStack("SlimSamlAuthFragment", 0);
                samlAuthFragment.UpdateAuthenticationViewModel(samlAuthenticationViewModel);
            }
        }

        // Same find-or-create pattern for the hidden SAML fragment, whose view model comes from
        // GetHiddenSamlAuthenticationViewModel.
        private void PresentHiddenSamlAuth()
        {
            progressBarRootLayout.Visibility = ViewStates.Gone;
            
            var hiddenSamlAuthFragment =
                SupportFragmentManager.FindFragmentByTag("SlimHiddenSamlAuthFragment") as SlimHiddenSamlAuthFragment;

            if (hiddenSamlAuthFragment == null)
            {
                hiddenSamlAuthFragment = new SlimHiddenSamlAuthFragment();
                // Add instead of Replace: the hidden fragment is layered over the current one,
                // whose view stays in the container.
                SupportFragmentManager.BeginTransaction()
                    .Add(Resource.Id.sign_in_activity_fragment_layout, hiddenSamlAuthFragment, "SlimHiddenSamlAuthFragment")
                    .AddToBackStack("SlimHiddenSamlAuthFragment")
                    .CommitAllowingStateLoss();
            }
            else
            {
                SupportFragmentManager.PopBackStack("SlimHiddenSamlAuthFragment", 0);

                hiddenSamlAuthFragment.UpdateAuthenticationViewModel(hiddenSamlAuthenticationViewModel);
            }
        }

        // Same find-or-create pattern, but the progress bar's visibility is left unchanged.
        private void PresentSiteSelector()
        {
            var chooseSiteFragment =
                SupportFragmentManager.FindFragmentByTag("SlimChooseSiteFragment") as SlimChooseSiteFragment;

            if (chooseSiteFragment == null)
            {
                chooseSiteFragment = new SlimChooseSiteFragment();
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.sign_in_activity_fragment_layout, chooseSiteFragment, "SlimChooseSiteFragment")
                    .AddToBackStack("SlimChooseSiteFragment")
                    .CommitAllowingStateLoss();
            }
            else
            {
                SupportFragmentManager.PopBackStack("SlimChooseSiteFragment", 0);
                chooseSiteFragment.UpdateSiteSelectionViewModel(siteSelectionViewModel);
            }
        }

        private void PresentSiteSamlUsernameDialog()
        {
            // Builds and shows the dialog on the UI thread. The title uses the server name from
            // siteSamlUsernameViewModel, so that field must already be loaded.
            RunOnUiThread(() =>
            {
                var messageBuilder = new global::Android.Support.V7.App.AlertDialog.Builder(this);
                messageBuilder.SetTitle(Strings.ConnectToLabel(siteSamlUsernameViewModel.ServerName));
                
                var usernameField = new EditText(this);
                usernameField.ContentDescription = "textFieldSiteSamlUsernameId";
                usernameField.InputType = global::Android.Text.InputTypes.ClassText;
                usernameField.SetHint(Resource.String.username);
                
                var paddingVertical = Resources.GetDimensionPixelOffset(Resource.Dimension.sign_in_choose_user_text_vertical_padding);
                var paddingHorizontal = Resources.GetDimensionPixelOffset(Resource.Dimension.sign_in_choose_user_text_horizontal_padding);
                
                // OK passes the typed text to SetResult, an empty string if nothing was entered,
                // while Cancel calls Back.
                messageBuilder.SetPositiveButton(Strings.OkButtonTitle, (sender, e) =>
                {
                    var username = usernameField.Text;
                    siteSamlUsernameViewModel.SetResult(username);
                });

                messageBuilder.SetNegativeButton( Strings.CancelButtonTitle, (sender, e) =>
                {
                    siteSamlUsernameViewModel.Back();
                });

                var dialog = messageBuilder.Create();

                dialog.SetView(usernameField, paddingVertical, paddingHorizontal, paddingVertical, paddingHorizontal);

                dialog.SetOnShowListener(new SiteSamlUsernameDialogButtonsDecorator());
                // Tapping outside does not dismiss the dialog, and the back key counts as Cancel, so
                // the view model always receives a result or a Back.
                dialog.CancelEvent += (sender, e) => siteSamlUsernameViewModel.Back();
                dialog.SetCanceledOnTouchOutside(false);
                dialog.Show();
            });
        }
        /// <summary>
        /// Called by SlimChooseServerFragment to get a reference to the server connection VM.
        /// </summary>
        public SlimServerPortalConnectionViewModel GetServerPortalConnectionViewModel()
        {
            return ServerPortalConnectionViewModel;
        }

        /// <summary>
        /// Called by SlimChooseServerFragment when the server connection VM indicates the user needs to handle some
        /// kind of redirect to an external browser.
        /// </summary>
        public void OnRedirectToBrowserReceived(Uri uri)
        {
            // The URI must be absolute, since its AbsoluteUri is read to build the Android Uri.
            // The ACTION_VIEW intent lets the system open it in whichever app handles it.
            var parsedUri = global::Android.Net.Uri.Parse(uri.AbsoluteUri);
            var intent = new Intent(Intent.ActionView, parsedUri);
            StartActivity(intent);
        }

        /// <summary>
        /// Called by SlimLocalAuthFragment to get a reference to the authentication VM.
        /// </summary>
        public LocalAuthenticationViewModel GetLocalAuthenticationViewModel()
        {
            return authenticationViewModel;
        }

        // Container getter for the SAML fragment. It returns null until a SAML sign-in intent has
        // been processed.
        public SamlAuthenticationViewModel GetSamlAuthenticationViewModel()
        {
            return samlAuthenticationViewModel;
        }

        // Container getter for the hidden SAML fragment. It returns null until a hidden SAML
        // intent has been processed.
        public SamlAuthenticationViewModel GetHiddenSamlAuthenticationViewModel()
        {
            return hiddenSamlAuthenticationViewModel;
        }

        // Container getter for the site chooser. It returns null until a site selection intent has
        // been processed.
        public SiteSelectionViewModel GetSiteSelectionViewModel()
        {
            return siteSelectionViewModel;
        }
    }
}
