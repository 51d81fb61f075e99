/*
 * Runs a SAML sign-in in a web view that is kept invisible. It takes its view model from the
 * container and its start address from that model's PreauthenticationUrl. SamlWebViewHandler
 * drives the WebView and reports back through the ISamlWebViewCallbacks methods. Success hands the
 * resulting Uri to the view model, while failures and load errors hand over an exception. Each
 * outcome then pops the fragment off the back stack.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.ViewModel;
using AFragment = Android.Support.V4.App.Fragment;

namespace Seldavex.Mobile.Android.SignIn
{
    public class SlimHiddenSamlAuthFragment : SupportWebViewFragment, SamlWebViewHandler.ISamlWebViewCallbacks
    {
        private SamlAuthenticationViewModel authenticationViewModel;
        private ISlimHiddenSamlAuthFragmentContainer container;
        private SamlWebViewHandler samlWebViewHandler;

        #region Android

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

        private void OnAttachHelper(Context context)
        {
            // The host context must implement ISlimHiddenSamlAuthFragmentContainer, otherwise
            // attaching throws ArgumentException.
            container = context as ISlimHiddenSamlAuthFragmentContainer;
            if (container == null)
                throw new ArgumentException("context");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // this.container is the field; the parameter of the same name is the parent ViewGroup
            // passed to the base class.
            authenticationViewModel = this.container.GetHiddenSamlAuthenticationViewModel();

            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Make view invisible so the user will not see all the web authentication.
            view.Visibility = ViewStates.Invisible;
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The handler needs the WebView, which exists only after the base view is created. It
            // is therefore built here, just before authentication starts.
            samlWebViewHandler = new SamlWebViewHandler(WebView); 

            BeginSamlAuthenticationCommand();
        }

        public override void OnDestroyView()
        {
            // Disposed with the view because it is bound to this WebView.
            samlWebViewHandler.Dispose();
            base.OnDestroyView();
        }

        /// <summary>
        /// Stops any page load, informs the view model and removes this fragment. The press is
        /// marked handled so the activity does not also navigate back.
        /// </summary>
        protected override void OnBackPressed(BackKeyPressedEventArgs args)
        {
            WebView.StopLoading();
            authenticationViewModel.Back();
            FragmentManager.PopBackStack();

            args.IsHandled = true;
        }

        #endregion

        /// <summary>
        /// Restarts authentication on the existing handler and WebView with the new model's URL.
        /// </summary>
        public void UpdateAuthenticationViewModel(SamlAuthenticationViewModel newViewModel)
        {
            authenticationViewModel = newViewModel;
            BeginSamlAuthenticationCommand();
        }

        public void OnSamlSuccess(Uri uri)
        {
            authenticationViewModel.SetResult(uri);
            // After the result is set, the fragment removes itself, leaving the invisible view.
            Activity.SupportFragmentManager.PopBackStack();
        }

        public void OnSamlFailure(Exception exception)
        {
            Log.Error(this, "Saml Webview recieved Saml Failure redirect.");
            authenticationViewModel.SetException(exception);
            Activity.SupportFragmentManager.PopBackStack();
        }

        public void HandleWebViewLoadNotification(WebViewLoadNotification webViewLoadNotification)
        {
            // Only error notifications are acted on; every other kind is ignored.
            if (webViewLoadNotification.Kind != WebViewLoadNotificationKind.Error)
            {
                return;
            }

            Log.Debug("SlimHiddenSamlAuthFragment",
                "Failing SAML login due to exception: {0}, Type: {1}",
                    webViewLoadNotification.WebViewException.ToString(),
                    webViewLoadNotification.WebViewException.GetType().Name);

            // The view model receives only a generic ClientException. The web view's own exception
            // text and type go to the log and to analytics.
            authenticationViewModel.SetException(new ClientException(ClientErrorCode.Unspecified));

            Activity.SupportFragmentManager.PopBackStack();

            var errorData = new Dictionary<string, string>
            {
                {"Exception", webViewLoadNotification.WebViewException.ToString()},
                {"Type", webViewLoadNotification.WebViewException.GetType().Name}
            };
            Analytics.Instance.Track(Marker.SamlWebViewLoadError, errorData);
        }

        private void BeginSamlAuthenticationCommand()
        {
            // Passes this fragment as the success and failure callback target, and routes load
            // notifications to HandleWebViewLoadNotification.
            samlWebViewHandler.BeginSamlAuthenticationCommand(authenticationViewModel.PreauthenticationUrl,
                authenticationViewModel.SamlStatusForUrl, this, async (notification) =>
                    HandleWebViewLoadNotification(notification)
            );
        }
    }
}
