/*
 * Shows a form where the user types a server address or taps a recent server, then starts a portal
 * session through SlimServerPortalConnectionViewModel. The container found in OnAttach supplies
 * the view model. OnViewCreated wires the view events before it asks for that model. The connect
 * call runs on a thread-pool task, and results come back through the ICreatePortalCallbacks
 * methods, which hop to the UI thread through Activity before touching views. ConnectToServer and
 * ResetUIToInitialState are paired: the first hides the form, shows the spinner and locks input,
 * and the second undoes all three.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Seldavex.Mobile.Android.Utilities;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.ViewModel;
using R = Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.Android.SignIn
{
    public class SlimChooseServerFragment : BaseFragment, SlimServerPortalConnectionViewModel.ICreatePortalCallbacks
    {
        /// <summary>
        /// Gates taps on recent servers. ConnectToServer clears it and ResetUIToInitialState sets
        /// it again, so a second tap while a connection is running is ignored.
        /// </summary>
        private bool recentsItemEnabled = true;
        /// <summary>
        /// Holds the view-event subscriptions made in OnViewCreated; OnDestroyView disposes it,
        /// which detaches every handler.
        /// </summary>
        private IDisposable disposable = Disposable.Empty;
        /// <summary>
        /// Starts as Disposable.Empty so the first Dispose in ConfigureRecentsList does nothing;
        /// each later call replaces it.
        /// </summary>
        private IDisposable recentsSelectedSubscription = Disposable.Empty;

        #region Views

        private ProgressBar progressBar;
        private EditText serverName;
        private Button connectButton;
        private View chooseServerView;
        private TextView clearView;
        private ListView recentsView;
       
        #endregion

        /// <summary>
        /// Comes from the container in OnViewCreated and can be swapped later by
        /// UpdateConnectionViewModel.
        /// </summary>
        private SlimServerPortalConnectionViewModel serverConnectionViewModel;
        private ISlimChooseServerFragmentContainer container;
        private RecentServersViewModel recentServersViewModel;

        // Android OS lifecycle overrides are here.
        #region Android

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            OnAttachHelper(context);
        }

        /// <summary>
        /// The host context must implement ISlimChooseServerFragmentContainer; otherwise attaching
        /// throws ArgumentException, so every later use of container can assume it is set.
        /// </summary>
        private void OnAttachHelper(Context context)
        {
            container = context as ISlimChooseServerFragmentContainer;
            if (container == null)
                throw new ArgumentException("context");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // parent itself.
            return inflater.Inflate(Resource.Layout.sign_in_choose_server_fragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            progressBar = view.FindViewById<ProgressBar>(Resource.Id.sign_in_choose_server_fragment_progressbar);
            chooseServerView = view.FindViewById<View>(Resource.Id.sign_in_choose_server_fragment_linearlayout);
            serverName = view.FindViewById<EditText>(Resource.Id.sign_in_choose_server_fragment_server_name);
            connectButton = view.FindViewById<Button>(Resource.Id.sign_in_choose_server_fragment_connect);
            clearView = view.FindViewById<TextView>(Resource.Id.sign_in_choose_server_fragment_clear_text_view);
            recentsView = view.FindViewById<ListView>(Resource.Id.sign_in_choose_server_fragment_recents_list);
            serverName.SetImeActionLabel(R.Strings.ConnectTitle, ImeAction.Go);
            
            // Four subscriptions: clear the recents list, connect with the trimmed text, handle
            // Enter key-up, and recompute the connect button on every text change.
            disposable = new CompositeDisposable
            {
                Observable.FromEventPattern(
                    handler => clearView.Click += handler,
                    handler => clearView.Click -= handler)
                    .Subscribe(_ => ClearRecentServerList()),

                Observable.FromEventPattern(
                    handler => connectButton.Click += handler,
                    handler => connectButton.Click -= handler)
                    .Subscribe(_ => ConnectToServer(serverName.Text.Trim())),

                // When the IME "Enter" key is pressed, check if we can connect. If we can, do it and tell Android to swallow the event.
                // I had to add Handled in the first Do() lambda to get Android to respond to the event without beeping. However,
                // the important Handled flag is set at the end.
                Observable.FromEventPattern<View.KeyEventArgs>(
                    handler => serverName.KeyPress += handler,
                    handler => serverName.KeyPress -= handler)
                    .Do(eventPattern => eventPattern.EventArgs.Handled = false)
                    .Where(eventPattern =>
                        KeyEventActions.Up == eventPattern.EventArgs.Event.Action &&
                        Keycode.Enter == eventPattern.EventArgs.KeyCode)
                    .Subscribe(eventPattern => eventPattern.EventArgs.Handled = ProcessEnterKeyUpEvent()),

                Observable.FromEventPattern<AfterTextChangedEventArgs>(
                    handler => serverName.AfterTextChanged += handler,
                    handler => serverName.AfterTextChanged -= handler)
                    .Subscribe(_ => EnableOrDisableConnectButton())
            };

            // With no view model the container is reset and the method returns before the recents
            // list and UI state are set up; the event subscriptions above stay registered until
            // OnDestroyView.
            serverConnectionViewModel = container.GetServerPortalConnectionViewModel();
            if (serverConnectionViewModel == null)
            {
                container.Reset();
                return;
            }

            ConfigureRecentsList(view);
            ResetUIToInitialState();
        }
       
        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnDestroyView()
        {
            // Both subscription groups are disposed before the base call, while the views they
            // hook are still present.
            disposable.Dispose();
            recentsSelectedSubscription.Dispose();
            base.OnDestroyView();
        }

        /// <summary>
        /// Cancel is requested on every back press. Back is marked handled only when the spinner is
        /// visible: then it just stops the connection and restores the form. Otherwise the activity
        /// continues its normal back navigation.
        /// </summary>
        protected override void OnBackPressed(BackKeyPressedEventArgs args)
        {
            //This method is called on back press indirectly.
            //Discard the current instance of the Task to an instance of the CreatePortalSessionTask that received the cancel request.
            CancelConnectToServer();

            //Change the UI
            if (progressBar.Visibility == ViewStates.Visible)
            {
                ResetUIToInitialState();
                args.IsHandled = true;
                return;
            }

            args.IsHandled = false;
        }

        #endregion

        private void UpdateClearButtonVisibility()
        {
            // Gone rather than Invisible, so the hidden clear link takes no space in the layout.
            clearView.Visibility = recentServersViewModel.ShowClearButton ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Creates a new RecentServersViewModel and selection subscription on each call.
        /// UpdateConnectionViewModel calls it again; the earlier recentsSelectedSubscription is
        /// disposed first.
        /// </summary>
        public void ConfigureRecentsList(View view)
        {
            // Setting the divider to null and its height to 0 removes the lines between rows.
            recentsView.Divider = null;
            recentsView.DividerHeight = 0;

            recentServersViewModel = new RecentServersViewModel(serverConnectionViewModel.RecentServers, true);

            // The previous subscriptions are disposed first, so the old ServerSelected stream and
            // the old ItemClick handler stop firing before new ones are attached.
            recentsSelectedSubscription.Dispose();
            recentsSelectedSubscription = new CompositeDisposable
            {
                recentServersViewModel.ServerSelected.Subscribe(HandleServerSelection),
                Observable.FromEventPattern<AdapterView.ItemClickEventArgs>(
                    handler => recentsView.ItemClick += handler,
                    handler => recentsView.ItemClick -= handler)
                    .Subscribe(eventPattern =>
                    {
                        // The Android ListView item click event passes you the position in the list.
                        // The ViewModel likes to have the selected object, instead of the index. The following
                        // two lines convert from index to object.
                        var index = eventPattern.EventArgs.Position;
                        // The index is handed to the view model. Its ServerSelected stream,
                        // subscribed above, is what reaches HandleServerSelection.
                        recentServersViewModel.SelectServer(index);
                    })
            };

            var serverListAdapter = ServerListAdapter.NewInstance(recentServersViewModel);
            recentsView.Adapter = serverListAdapter;

            // Called after the adapter is assigned; UpdateRecentServersListView calls it again
            // when the data changes.
            ListViewUtilities.ResizeHeightToNoScroll(recentsView);

            UpdateClearButtonVisibility();
        }

        private void EnableOrDisableConnectButton()
        {
            // Whitespace-only text counts as empty, so "   " leaves the button disabled.
            connectButton.Enabled = !string.IsNullOrWhiteSpace(serverName.Text);
        }

        /// <summary>
        /// Returns true only when a connect was started; that value becomes the key event's Handled
        /// flag. When the button is disabled it returns false and the key event continues.
        /// </summary>
        private bool ProcessEnterKeyUpEvent()
        {
            if (connectButton.Enabled)
            {
                ConnectToServer(serverName.Text);
                return true;
            }

            return false;
        }

        private void HandleServerSelection(ServerUri serverUri)
        {
            // Ignores selections while a connection is in progress.
            if (recentsItemEnabled)
            {
                ConnectToServer(serverUri.ToString());
            }
        }

        /// <summary>
        /// Input is locked and the keyboard hidden before any work starts. The session call runs on
        /// a thread-pool task, so its outcome arrives through the callback methods below rather
        /// than as a return value.
        /// </summary>
        private void ConnectToServer(string serverUrl)
        {
            connectButton.Enabled = false;
            recentsItemEnabled = false;
            SoftKeyboard.HideKeyboard(Activity, serverName);

            progressBar.Visibility = ViewStates.Visible;
            // Invisible keeps the form's layout space while the spinner shows;
            // ResetUIToInitialState makes it Visible again.
            chooseServerView.Visibility = ViewStates.Invisible;
            Task.Run(async () =>
            {
                await ConnectToServerAsync(serverUrl);
            });
        }

        private void CancelConnectToServer()
        {
            // Delegates the cancel request to the view model; the UI reset happens in
            // OnBackPressed or in OnCanceled.
            serverConnectionViewModel.Cancel();
        }

        private void ResetUIToInitialState()
        {
            progressBar.Visibility = ViewStates.Gone;
            chooseServerView.Visibility = ViewStates.Visible;
            serverName.ClearFocus();
            // The button state is recomputed from the text rather than forced on, so an empty
            // field stays disabled after a reset.
            EnableOrDisableConnectButton();
            recentsItemEnabled = true;
        }

        private void ShowError(string errorMessage)
        {
            BannerManager.CreateBanner(errorMessage, 6500).Show();
        }

        private void ClearRecentServerList()
        {
            // Order matters: the model is cleared first, then the list view takes the new data,
            // then the clear link reads ShowClearButton from the updated recents view model.
            serverConnectionViewModel.ClearRecentServerList();
            UpdateRecentServersListView();
            UpdateClearButtonVisibility();
        }

        // The recent servers list view doesn't update automatically when you modify the server connection
        // view model, so this methoud is used to explictly update the listview.
        private void UpdateRecentServersListView()
        {
            // The new list is pushed into the recents view model, then the adapter is told to
            // redraw, then the height is recomputed for the new row count.
            recentServersViewModel.UpdateRecentServers(serverConnectionViewModel.RecentServers);
            ((ServerListAdapter)recentsView.Adapter).NotifyDataSetChanged();
            ListViewUtilities.ResizeHeightToNoScroll(recentsView);
        }

        private async Task ConnectToServerAsync(string serverName)
        {
            // Passes this fragment as the callback target for the session's outcome.
            await serverConnectionViewModel.CreateServerPortalSession(this, serverName);
        }

        #region SlimServerPortalConnectionViewModel.ICreatePortalCallbacks Implementation

        public void OnSuccess(string serverName)
        {
            // Server success - no need to do anything, Android navigation hanlder is activated after success.
        }

        /// <summary>
        /// Can be called from a background thread, so the reset runs on the UI thread. When
        /// Activity is null because the fragment is detached, the reset is skipped.
        /// </summary>
        public void OnCanceled()
        {
            //Reset the UI back to inital state
            Activity?.RunOnUiThread(() => ResetUIToInitialState());
        }

        /// <summary>
        /// The dialog always has an open-in-browser button. A more-info button is added only when
        /// moreInfoUri is non-null. Cancel only closes the dialog; the form was already reset
        /// first.
        /// </summary>
        public void OnNeedRedirectToBrowser(string messageTitle, string messageDescription, Uri browserUri, Uri moreInfoUri = null)
        {
            Activity?.RunOnUiThread(() =>
            {
                ResetUIToInitialState();
                var alertDialogBuilder = new AlertDialog.Builder(Activity);
                alertDialogBuilder.SetTitle(messageTitle);
                alertDialogBuilder.SetMessage(messageDescription);
                alertDialogBuilder.SetPositiveButton(R.Strings.OpenInBrowserButtonTitle, (sender, evt) => container.OnRedirectToBrowserReceived(browserUri));

                if (moreInfoUri != null)
                    alertDialogBuilder.SetNeutralButton(R.Strings.MoreInfoButtonTitle, (sender, evt) => container.OnRedirectToBrowserReceived(moreInfoUri));

                alertDialogBuilder.SetNegativeButton(R.Strings.CancelButtonTitle, (sender, evt) => { }); // swallow the request
                alertDialogBuilder.Create().Show();
            });
        }

        public void OnError(string errorMessage)
        {
            // Logged before the UI-thread hop, so the error is recorded even when no activity is
            // attached.
            Log.Error(this, $"OnError: {errorMessage}");

            // Handler exception and restoring the UI to normal state.
            Activity?.RunOnUiThread(() =>
            {
                ResetUIToInitialState();

                ShowError(errorMessage);
            });
        }

        /// <summary>
        /// Asks for a site address in a dialog with a text field. Its cancel button goes through
        /// OnCanceled, so the form is restored the same way as a cancelled connection.
        /// </summary>
        public void OnNeedSiteAuthenticationInfo()
        {
            Activity?.RunOnUiThread(() =>
            {
                var alertDialogBuilder = new AlertDialog.Builder(Activity);
                alertDialogBuilder.SetTitle(R.Strings.ConnectToLabel("FIX!!!!!!"));

                var input = new EditText(Context);
                input.InputType = InputTypes.ClassText;
                input.SetHint(R.Strings.SiteUrlPrompt);

                // These pixel offsets become the field's margins inside the dialog through
                // SetView.
                var horizontalMargin = Resources.GetDimensionPixelOffset(Resource.Dimension.sign_in_choose_user_text_horizontal_padding);
                var verticalMargin = Resources.GetDimensionPixelOffset(Resource.Dimension.sign_in_choose_user_text_vertical_padding);

                alertDialogBuilder.SetPositiveButton(R.Strings.OkButtonTitle, (_, __) =>
                {
                });
                alertDialogBuilder.SetNegativeButton(R.Strings.CancelButtonDefaultTitle, (_, __) => 
                {
                    OnCanceled();  
                });


                var alertDialog = alertDialogBuilder.Create();
                // The custom view is set on the created dialog because this SetView overload takes
                // explicit margins.
                alertDialog.SetView(input, horizontalMargin, verticalMargin, horizontalMargin, verticalMargin);
                alertDialog.Show();
            });
        }

        #endregion

        /// <summary>
        /// Swaps the connection model and rebuilds the recents list. That creates a new
        /// RecentServersViewModel, new subscriptions and a new adapter. The form then returns to
        /// its initial state.
        /// </summary>
        public void UpdateConnectionViewModel(SlimServerPortalConnectionViewModel newViewModel)
        {
            serverConnectionViewModel = newViewModel;
            ConfigureRecentsList(View);
            ResetUIToInitialState();
        }
   }
}
