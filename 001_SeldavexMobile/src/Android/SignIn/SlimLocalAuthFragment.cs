/*
 * Shows a username and password sign-in form for one server and passes what is typed to a
 * LocalAuthenticationViewModel that comes from the hosting activity. The host must implement
 * ISlimLocalAuthFragmentContainer. This is checked on attach, and OnCreateView then uses the host
 * to fetch the view model. OnViewCreated turns clicks, Enter key presses, text changes, the
 * remember-me switch and the back icon into Rx subscriptions held in one disposable, which
 * OnDestroyView releases. Signing in swaps the form for a progress bar and hands credentials to
 * the view model, while going back calls Back on it. UpdateAuthenticationViewModel can later swap
 * in another view model and reset the form.
 */
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Seldavex.Mobile.Android.Utilities;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.ViewModel;
using Seldavex.Mobile.Widgets;
using Android.App;

using Strings = Seldavex.Mobile.Resources.Strings;

namespace Seldavex.Mobile.Android.SignIn
{
    public class SlimLocalAuthFragment : BaseFragment
    {
        /// <summary>
        /// Holds the composite of all subscriptions made in OnViewCreated. It starts as an empty
        /// disposable, so OnDestroyView can dispose it even if the composite was never stored.
        /// </summary>
        IDisposable disposable = Disposable.Empty;

        // Views
        ProgressBar progressBar;
        EditText userName;
        EditText password;
        Button signInButton;
        View localAuthView;
        TextView title;
        TextView lockText;
        Switch rememberMeSwitch;

        // ViewModel
        LocalAuthenticationViewModel authenticationViewModel;

        // Fragment Handling
        ISlimLocalAuthFragmentContainer container;

        #region Fragment Handling
 
        /// <summary>
        /// Both OnAttach overloads forward to the same helper, so the container is captured
        /// whichever overload the platform invokes.
        /// </summary>
        [Obsolete]
        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            OnAttachHelper(activity);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            OnAttachHelper(context);
        }

        /// <summary>
        /// Throws ArgumentException when the host does not implement
        /// ISlimLocalAuthFragmentContainer, so the rest of the fragment uses container without a
        /// null check.
        /// </summary>
        void OnAttachHelper(Context context)
        {
            container = context as ISlimLocalAuthFragmentContainer;
            if (container == null)
            {
                throw new ArgumentException(nameof(context));
            }
        }

        /// <summary>
        /// The view model is fetched here because OnViewCreated, which runs afterwards, depends on
        /// it; a null result is handled there. Passing false for attachToRoot leaves adding the
        /// view to the framework.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            authenticationViewModel = this.container.GetLocalAuthenticationViewModel();
            return inflater.Inflate(Resource.Layout.sign_in_local_auth_fragment, container, false);
        }

        void UpdateUIFromViewModel(LocalAuthenticationViewModel localAuthViewModel)
        {
            title.Text = Seldavex.Mobile.Resources.Strings.SignIntoServerTitle(authenticationViewModel.ServerName);

            // configure for http if needed
            if (!localAuthViewModel.ServerUri.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
            {
                lockText.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.sign_in_http_lock_icon, 0, 0, 0);
                lockText.Text = Seldavex.Mobile.Resources.Strings.SignInHttpWarning;
            }
            rememberMeSwitch.Checked = localAuthViewModel.RememberMe;
        }
    
        /// <summary>
        /// Views are looked up first because every subscription below captures them, and the button
        /// starts disabled until the text-change check or ResetUIToInitialState enables it.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Fetch Views
            progressBar = view.FindViewById<ProgressBar>(Resource.Id.sign_in_local_auth_fragment_progressbar);
            localAuthView = view.FindViewById<View>(Resource.Id.sign_in_local_auth_fragment_scrollview);

            userName = view.FindViewById<EditText>(Resource.Id.sign_in_local_auth_fragment_username);
            // The password entry is nested inside a ShowHidePassword widget; its inner EditText is
            // the one used for key presses, text changes and reading the password.
            var passwordArea = view.FindViewById<ShowHidePassword>(Resource.Id.sign_in_local_auth_fragment_password);
            password = passwordArea.EditText;
            signInButton = view.FindViewById<Button>(Resource.Id.sign_in_local_auth_fragment_sign_in);
            rememberMeSwitch = view.FindViewById<Switch>(Resource.Id.sign_in_local_auth_fragment_remember_me_switch);

            title = view.FindViewById<TextView>(Resource.Id.sign_in_local_auth_fragment_title);
            lockText = view.FindViewById<TextView>(Resource.Id.sign_in_local_auth_fragment_lock_icon_text);
            var backIcon = view.FindViewById<ImageView>(Resource.Id.sign_in_local_auth_fragment_back_icon);

            // Disable Background SignInButton
            signInButton.Enabled = false;

            // Change return & done key to be a "back" key & perform signIn. Needs viewModel.
            password.SetImeActionLabel(Strings.SignInBackTitle, ImeAction.Go);

            // Disposables
            var disposables = new System.Reactive.Disposables.CompositeDisposable();

            // Connect Sign In Button
            disposables.Add(Observable.FromEventPattern(
                handler => signInButton.Click += handler,
                handler => signInButton.Click -= handler)
            .Subscribe(_ => SignIn()));

            // Setup Password Entry on Enter Key.
            var enterKeyOnUsernameKeyPress = Observable.FromEventPattern<View.KeyEventArgs>(
                    handler => userName.KeyPress += handler,
                    handler => userName.KeyPress -= handler)
                .Select(eventPattern => new { EventArgs = eventPattern.EventArgs, IsOnPassword = false });

            var enterKeyOnPasswordKeyPress = Observable.FromEventPattern<View.KeyEventArgs>(
                    handler => password.KeyPress += handler,
                    handler => password.KeyPress -= handler)
                .Select(eventPattern => new { EventArgs = eventPattern.EventArgs, IsOnPassword = true });


            // Key events from both fields are tagged with their source and merged. Handled is
            // reset to false first so ordinary keys still reach the field, and only Enter key-up
            // passes the filter. Enter on the password field signs in when the button is enabled
            // and marks the event handled; Enter on the username field stays unhandled, so its
            // default action still applies.
            disposables.Add(Observable.Merge(enterKeyOnUsernameKeyPress, enterKeyOnPasswordKeyPress)
                .Do((eventPattern) => eventPattern.EventArgs.Handled = false)   // Make sure we don't swallow any events
                .Where(keyPress => keyPress.EventArgs.Event.Action == KeyEventActions.Up && keyPress.EventArgs.KeyCode == Keycode.Enter)
                .Subscribe(keyPress => keyPress.EventArgs.Handled = keyPress.IsOnPassword ? SignInOnEnterKeyPress() : false)
            );

            // On text changed
            var usernameTextChanged = Observable.FromEventPattern<AfterTextChangedEventArgs>(
                handler => userName.AfterTextChanged += handler,
                handler => userName.AfterTextChanged -= handler);

            var passwordTextChanged = Observable.FromEventPattern<AfterTextChangedEventArgs>(
                handler => password.AfterTextChanged += handler,
                handler => password.AfterTextChanged -= handler);

            // Any edit in either field re-evaluates the button, e.g. clearing the password or
            // leaving only spaces disables it.
            disposables.Add(Observable.Merge(usernameTextChanged, passwordTextChanged).Subscribe(_ => EnableOrDisableSignInButton()));

            // On Remember Me toggled
            disposables.Add(Observable.FromEventPattern<CompoundButton.CheckedChangeEventArgs>(
                handler => rememberMeSwitch.CheckedChange += handler,
                handler => rememberMeSwitch.CheckedChange -= handler)
                .Subscribe(e => RememberMeToggled(e.EventArgs)));

            // On back Icon pressed
            disposables.Add(Observable.FromEventPattern(
                handler => backIcon.Click += handler,
                handler => backIcon.Click -= handler)
                .Subscribe(_ => OnBackIconClicked()));

            // Store Disposables
            this.disposable = disposables;
            // Without a view model the form cannot submit anything, so the container is reset;
            // otherwise the form is filled, returned to its editing state and a local login is
            // tracked.
            if (authenticationViewModel == null)
            {
                container.Reset();
            }
            else
            {
                UpdateUIFromViewModel(authenticationViewModel);
                ResetUIToInitialState();
                Analytics.Instance.Track(Marker.LoginType, AnalyticsAttrKey.Type.ToString(), "Local");
            }
        }

        /// <summary>
        /// The null-conditional covers a click arriving after the fragment has lost its activity.
        /// </summary>
        void OnBackIconClicked()
        {
            Activity?.OnBackPressed();
        }

        /// <summary>
        /// Disposing the composite removes every handler added in OnViewCreated before the views go
        /// away.
        /// </summary>
        public override void OnDestroyView()
        {
            this.disposable.Dispose();
            base.OnDestroyView();
        }

        /// <summary>
        /// Tells the view model the user backed out, then leaves IsHandled false so the back press
        /// goes on to its default handling.
        /// </summary>
        protected override void OnBackPressed(BackKeyPressedEventArgs args)
        {
            CancelSignIn();
            args.IsHandled = false;
        }

        #endregion

        #region UI Event Handling

        /// <summary>
        /// Ignored while no view model is set; otherwise the choice is stored and tracked with the
        /// checked state as text, e.g. "True".
        /// </summary>
        void RememberMeToggled(CompoundButton.CheckedChangeEventArgs args)
        {
            if (authenticationViewModel == null)
            {
                return;
            }
            authenticationViewModel.RememberMe = args.IsChecked;
            Analytics.Instance.Track(Marker.LogonRememberChanged, "Enabled", args.IsChecked.ToString());
        }

        /// <summary>
        /// Returns true only when a sign-in was started, which marks the Enter event handled; with
        /// a disabled button the key is left unhandled.
        /// </summary>
        bool SignInOnEnterKeyPress()
        {
            if (signInButton.Enabled)
            {
                SignIn();
                return true;
            }
            return false;
        }

        void EnableOrDisableSignInButton()
        {
            signInButton.Enabled = IsUserNameValid() && IsPasswordValid();
        }

        #endregion

        #region Sign In Handling

        /// <summary>
        /// Validation runs again because the click subscription reaches this method whatever the
        /// button's prior check was. On failure an error banner is shown and the form stays as is.
        /// On success the button is disabled and the keyboard hidden, and the form is swapped for
        /// the progress bar. The form stays hidden until ResetUIToInitialState runs again, e.g.
        /// through UpdateAuthenticationViewModel.
        /// </summary>
        void SignIn()
        {
            if (!IsUserNameValid() || !IsPasswordValid())
            {
                ShowError(Strings.LoginBadCredentials);
                return;
            }

            // Prevent re-submit and close keyboard (done in both for snappier response time)
            signInButton.Enabled = false;
            SoftKeyboard.HideKeyboard(Activity, password);

            // Show Progress
            progressBar.Visibility = ViewStates.Visible;
            localAuthView.Visibility = ViewStates.Invisible;

            // Done w/ UI. Notify viewModel.
            authenticationViewModel.SetResult(new LocalCredentials(userName.Text, password.Text));
        }

        /// <summary>
        /// Calls Back on the view model, the cancel path used by OnBackPressed.
        /// </summary>
        void CancelSignIn()
        {
            // Notify Viewmodel than we've canceled; 
            authenticationViewModel.Back();
            return;
        }

        /// <summary>
        /// Hides the progress bar with Gone so it takes no space, shows the form and clears focus
        /// from both fields. The button is enabled only if both fields already hold non-whitespace
        /// text.
        /// </summary>
        void ResetUIToInitialState()
        {
            // Fields and changes
            progressBar.Visibility = ViewStates.Gone;
            localAuthView.Visibility = ViewStates.Visible;
            userName.ClearFocus();
            password.ClearFocus();
            EnableOrDisableSignInButton();
        }

        /// <summary>
        /// Creates and at once shows a banner through the base class's BannerManager, passing the
        /// second argument as given.
        /// </summary>
        void ShowError(string errorMessage)
        {
            var banner = this.BannerManager.CreateBanner(errorMessage, 6500);
            banner.Show();
        }

        /// <summary>
        /// Null, empty or whitespace-only text, e.g. "   ", is invalid; IsPasswordValid applies the
        /// same rule to the password.
        /// </summary>
        bool IsUserNameValid()
        {
            return !string.IsNullOrWhiteSpace(userName.Text);
        }

        bool IsPasswordValid()
        {
            return !string.IsNullOrWhiteSpace(password.Text);
        }

        /// <summary>
        /// You can update a view model after it has been set. Must be done on main thread
        /// </summary>
        public void UpdateAuthenticationViewModel(LocalAuthenticationViewModel newViewModel)
        {
            // Swapping the view model also refreshes the title, lock text and switch, and brings
            // the form back from any progress state left by an earlier SignIn.
            this.authenticationViewModel = newViewModel;
            UpdateUIFromViewModel(newViewModel);
            ResetUIToInitialState();
        }

        #endregion
    }
}
