/*
 * Opens the authentication and server-setup screens through implicit intents. Each Display method
 * saves its view model with ViewModelStore.Save and puts the returned value in the intent under
 * IntentParams.ViewModelStoreKey, so the receiving activity can look the view model up. It then
 * limits the intent to this app's package and starts it from BaseActivity.VisibleActivity. A
 * visible activity must therefore exist when any of these methods is called. DismissView sends its
 * action alone, with no view model.
 */
using Android.App;
using Android.Content;
using Seldavex.Mobile.UI;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public class ServerConfigurationController
    {
        public void DisplayConnectionView(SlimServerPortalConnectionViewModel viewModel)
        {
            // The view model itself never travels in the intent, only what Save returns. The
            // receiver must resolve that value from the same store.
            var viewModelStore = ViewModelStore.Save(viewModel);
            var intent = new Intent("ActionChooseServer");
            // SetPackage restricts intent resolution to this app's own components. Other apps that
            // declare the same action string cannot receive the intent.
            intent.SetPackage(Application.Context.ApplicationContext.PackageName);
            intent.PutExtra(IntentParams.ViewModelStoreKey, viewModelStore);
            // The new screen is launched from whichever activity VisibleActivity reports at call
            // time, not from a stored context.
            BaseActivity.VisibleActivity.StartActivity(intent);
        }

        public void DisplayLocalAuthenticationView(LocalAuthenticationViewModel viewModel)
        {
            var viewModelStore = ViewModelStore.Save(viewModel);
            var intent = new Intent("ActionLocalAuth");
            intent.SetPackage(Application.Context.ApplicationContext.PackageName);
            intent.PutExtra(IntentParams.ViewModelStoreKey, viewModelStore);
            BaseActivity.VisibleActivity.StartActivity(intent);
        }

        public void DisplaySiteSelectionView(SiteSelectionViewModel viewModel)
        {
            var viewModelStore = ViewModelStore.Save(viewModel);
            var intent = new Intent("ActionSelectSite");
            intent.SetPackage(Application.Context.ApplicationContext.PackageName);
            intent.PutExtra(IntentParams.ViewModelStoreKey, viewModelStore);
            BaseActivity.VisibleActivity.StartActivity(intent);
        }

        public void DisplaySamlAuthenticationView(SamlAuthenticationViewModel viewModel)
        {
            var viewModelStore = ViewModelStore.Save(viewModel);
            var intent = new Intent("ActionSamlAuth");
            intent.SetPackage(Application.Context.ApplicationContext.PackageName);
            intent.PutExtra(IntentParams.ViewModelStoreKey, viewModelStore);
            BaseActivity.VisibleActivity.StartActivity(intent);
        }

        /// <summary>
        /// Takes the same view model type as DisplaySamlAuthenticationView, but uses a different
        /// action, so a different activity filter receives it.
        /// </summary>
        public void DisplaySamlForSiteAuthenticationView(SamlAuthenticationViewModel viewModel)
        {
            var viewModelStore = ViewModelStore.Save(viewModel);
            var intent = new Intent("ActionHiddenSamlAuth");
            intent.SetPackage(Application.Context.ApplicationContext.PackageName);
            intent.PutExtra(IntentParams.ViewModelStoreKey, viewModelStore);
            BaseActivity.VisibleActivity.StartActivity(intent);
        }

        public void DisplaySiteSamlUsernamePromptView(SiteSamlUsernameViewModel viewModel)
        {
            var viewModelStore = ViewModelStore.Save(viewModel);
            var intent = new Intent("ActionPromptSiteSamlUsername");
            intent.SetPackage(Application.Context.ApplicationContext.PackageName);
            intent.PutExtra(IntentParams.ViewModelStoreKey, viewModelStore);
            BaseActivity.VisibleActivity.StartActivity(intent);
        }

        /// <summary>
        /// Carries no extra. The action string is the only thing that tells the receiver what to
        /// do.
        /// </summary>
        public void DismissView()
        {
            var intent = new Intent("ActionDismissAuth");
            intent.SetPackage(Application.Context.ApplicationContext.PackageName);
            BaseActivity.VisibleActivity.StartActivity(intent);
        }
    }
}
