using System;
using System.Linq;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Android.Net;
using Android.Runtime;

namespace Seldavex.Mobile
{
    /// <summary>
    /// Base class of all fragments in the app that share common functionality.  Inherit from this class in you want to audit all backpress events from a fragment.
    /// </summary>
    public class BaseFragment : Fragment
	{
		protected readonly SerialDisposable backPressedDisposable = new SerialDisposable ();
		protected IObservable<System.Reactive.EventPattern<BackKeyPressedEventArgs>> backKeyPressedObservable;
        protected IBaseActivityCallbacks activityCallback;
		protected BannerManager BannerManager => activityCallback.BannerManager;

        /// <summary>
        /// Convenience accessor to the toolbar title.
        /// </summary>
        protected string Title
        {
            get => activityCallback.Title;
            set => activityCallback.Title = value;
        }

        public bool IsDestroyed { get; private set; } = false;
        
		public override void OnAttach (Context context)
		{
			base.OnAttach (context);
            
            // Grab a reference to the BaseActivityCallbacks
            activityCallback = context as IBaseActivityCallbacks;
            if (activityCallback == null)
            {
                throw new ArgumentException(nameof(context));
            }

            // Set up observable on the back key presses
			backKeyPressedObservable = Observable.FromEventPattern<BackKeyPressedEventArgs>(
				handlerToAdd => activityCallback.BackKeyPressed += handlerToAdd, 
				handlerToRemove => activityCallback.BackKeyPressed -= handlerToRemove);
        }

        public override void OnDestroy ()
		{
            this.IsDestroyed = true;
            // After Dispose, the SerialDisposable disposes any value assigned to it immediately,
            // so later subscriptions cannot outlive the fragment.
            this.backPressedDisposable.Dispose ();
            base.OnDestroy ();
		}

        public override void OnResume()
		{
			base.OnResume ();

            // Notify our activity that this type of fragment has been resumed.
			activityCallback.OnFragmentResumed (this.GetType ());

            // Subscribe only if this fragment is in front (visible handled by OnHiddenChanged).
		    if (!IsHidden)
		    {
                // Assigning to the SerialDisposable disposes any earlier subscription, so at most
                // one back-key handler is active per fragment.
                backPressedDisposable.Disposable = backKeyPressedObservable.Subscribe (eventPattern => OnBackPressed (eventPattern.EventArgs));
		    }        
        }

		public override void OnPause ()
		{
			// Unsubscribe from back pressed events when the fragment is put into the background
            backPressedDisposable.Disposable = null;
			base.OnPause ();
		}

		public override void OnHiddenChanged (bool hidden)
		{
			base.OnHiddenChanged (hidden);
			if (hidden)
                backPressedDisposable.Disposable = null;
			else
			{
				// Re-subscribe if necessary (if OnResume wasn't called, it will have a value and this block will be skipped)
				if (backPressedDisposable.Disposable == null)
                    backPressedDisposable.Disposable = backKeyPressedObservable.Subscribe (eventPattern => OnBackPressed (eventPattern.EventArgs));
			}
		}

        protected void ResetApp()
        {
            activityCallback?.ResetApp();
        }

        /// <summary>
        /// Override this function to list for all backpress events. This function is only called when the fragment is in front and visible. 
        /// </summary>
		protected virtual void OnBackPressed(BackKeyPressedEventArgs eventArgs)
		{}

        protected override void Dispose(bool disposing)
		{
			if (disposing)
                backPressedDisposable.Dispose ();
			base.Dispose (disposing);
		}

	}

    public class BackKeyPressedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets a value indicating whether this user has handled the back-key press event.
        /// </summary>
        /// <remarks>
        /// <para>It's possible that multiple event handlers are listening for the Back Key Press event and
        /// that each of these event handlers may have different behavior. However, for most cases it's
        /// probably better to handle the key only once so that all handlers can take mutually exclusive
        /// action. Therefore, it's up to the event handler to manage this status.</para>
        /// </remarks>
        public bool IsHandled { get; set; }
    }
}
