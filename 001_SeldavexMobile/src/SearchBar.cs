using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Support.V7.Widget;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    /// <summary>
    /// A subclass of SearchView to be used with a CollectionViewModel. This subclass controls the animation of the 
    /// overlay but otherwise gets all its state from the CollectionViewModel.
    /// </summary>
    [Register("com.Seldavex.SeldavexApp.SearchBar")]
    public class SearchBar : SearchView
    {
        SerialDisposable searchSubscription = new SerialDisposable();
        Action showSearchOverlayAction = () => { };
        Action hideSearchOverlayAction = () => { };

        public SearchBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SearchBar(Context context) : base(context)
        {
        }

        public SearchBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SearchBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        SearchBarViewModel SearchBarViewModel { get; set; } = null;

        /// <summary>
        /// Must be called before the view is attached, because the handlers below dereference
        /// SearchBarViewModel.
        /// </summary>
        public void Initialize(SearchBarViewModel searchBarViewModel, Action showSearchOverlay, Action hideSearchOverlay, int maxWidth)
        {
            SearchBarViewModel = searchBarViewModel;
            showSearchOverlayAction = showSearchOverlay;
            hideSearchOverlayAction = hideSearchOverlay;
            MaxWidth = maxWidth;
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Performance of FromEventPattern here could be bad (reflection) but probably doesn't matter
            // given that the rate of events here is human speed and not high volume.
            searchSubscription.Disposable = Observable.FromEventPattern<SearchView.QueryTextChangeEventArgs>(
                handlerToAdd => QueryTextChange += handlerToAdd,
                handlerToRemove => QueryTextChange -= handlerToRemove)
                .Throttle(TimeSpan.FromMilliseconds(500))
                .ObserveOnMainThread()
                .Subscribe(queryEventArgs =>
                {
                    // Inform the view model of the new query
                    SearchBarViewModel.SearchText = queryEventArgs.EventArgs.NewText;

                    // Hide the overlay if there is a non-empty query
                    if (queryEventArgs.EventArgs.NewText != null && queryEventArgs.EventArgs.NewText.Length > 0)
                        hideSearchOverlayAction();
                    else
                        showSearchOverlayAction();
                });

            // The overlay is shown when the view is attached, before any query has been typed.
            showSearchOverlayAction();
        }

        protected override void OnDetachedFromWindow()
        {            
            // Detaching clears the search and hides the overlay, so the next attach starts from an
            // empty query.
            SearchBarViewModel.SearchText = String.Empty;
            hideSearchOverlayAction();

            // Assigning null unsubscribes, but the SerialDisposable stays usable for the next
            // attach.
            searchSubscription.Disposable = null;

            base.OnDetachedFromWindow();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                searchSubscription.Dispose();

            base.Dispose(disposing);
        }
    }
}
