/*
 * Inflates an overlay layout whose button asks the host activity to dismiss search. OnAttach
 * captures the host as ISearchOverlayContainer, OnCreateView wires the button's click through an
 * Rx subscription, and OnDestroyView disposes that subscription when the view is torn down.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Content;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace Seldavex.Mobile
{
    public class SearchOverlayFragment : BaseFragment
    {
        private ISearchOverlayContainer fragmentContainer;
        private IDisposable overlayClickSubscription;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            this.fragmentContainer = context as ISearchOverlayContainer;
            // The host must implement ISearchOverlayContainer, or attaching fails with
            // ArgumentException. Click handling can therefore rely on a non-null container.
            if (this.fragmentContainer == null)
            {
                throw new ArgumentException(nameof(context));
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var overlay = inflater.Inflate(Resource.Layout.search_overlay_fragment, container, false);

            var fl_overlay_btn = overlay.FindViewById(Resource.Id.search_overlay_button);
            // FromEventPattern adds the handler to Click on subscribe and removes it on dispose,
            // so the Dispose in OnDestroyView detaches it from the button.
            overlayClickSubscription = Observable.FromEventPattern(
                handler => fl_overlay_btn.Click += handler,
                handler => fl_overlay_btn.Click -= handler).Subscribe(e => { this.fragmentContainer.DismissSearch(); });

            return overlay;
        }

        public override void OnDestroyView()
        {
            overlayClickSubscription.Dispose();
            base.OnDestroyView();
        }
    }
}
