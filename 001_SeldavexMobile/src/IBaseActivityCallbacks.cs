/*
 * Callbacks a host activity gives its fragments: the banner manager, the title, back-key events,
 * resumed-fragment notification and an app reset.
 */
using System;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public interface IBaseActivityCallbacks
    {
        BannerManager BannerManager { get; }

        string Title { get; set; }

        event EventHandler<BackKeyPressedEventArgs> BackKeyPressed;

        void OnFragmentResumed(Type fragmentType);

        void ResetApp();
    }
}
