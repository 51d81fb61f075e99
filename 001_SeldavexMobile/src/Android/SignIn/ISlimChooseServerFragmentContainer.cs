/*
 * Lets the server-choosing fragment fetch its connection view model from its host and hand
 * redirect URIs back.
 */
using System;

namespace Seldavex.Mobile.Android.SignIn
{
    public interface ISlimChooseServerFragmentContainer : IResettableFragmentContainer
    {
        ViewModel.SlimServerPortalConnectionViewModel GetServerPortalConnectionViewModel();
        void OnRedirectToBrowserReceived(Uri uri);
    }
}
