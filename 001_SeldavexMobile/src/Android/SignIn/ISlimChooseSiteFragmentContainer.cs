/*
 * Lets the site-choosing fragment fetch its site selection view model from its resettable host.
 */
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile.Android.SignIn
{
    public interface ISlimChooseSiteFragmentContainer : IResettableFragmentContainer
    {
        SiteSelectionViewModel GetSiteSelectionViewModel();
    }
}
