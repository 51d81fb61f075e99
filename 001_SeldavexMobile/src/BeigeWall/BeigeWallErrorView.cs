/*
 * Wraps an inflated error layout holding a title, a message and an action button, and exposes
 * their text as properties. Setting ActionType also hides the button for None and shows it for any
 * other value. Button clicks are exposed as an observable that emits the ActionType current at the
 * moment of the click. Hide clears every field before making the view invisible, while Show only
 * makes it visible.
 */
using System;
using Android.Views;
using Android.Widget;
using System.Reactive.Linq;


namespace Seldavex.Mobile.BeigeWall
{
	public class BeigeWallErrorView
	{
		static readonly int layoutId = Resource.Layout.error_view;

		public View View { get; private set; }

		public string Title
		{
			get { return titleView.Text; }
			set { titleView.Text = value; }
		}

		public string Message
		{
			get { return messageView.Text; }
			set { messageView.Text = value; }
		}

		BeigeWallErrorActionType actionType;
		public BeigeWallErrorActionType ActionType 
		{
			get { return actionType; }
			set
			{
				actionType = value;
				actionButton.Visibility = actionType == BeigeWallErrorActionType.None ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public string ActionButtonText
		{
			get { return actionButton.Text; }
			set { actionButton.Text = value; }
		}

		public IObservable<BeigeWallErrorActionType> ActionButtonClicked { get; }

		TextView titleView;

		TextView messageView;

		Button actionButton;

		public bool IsVisible => View.Visibility == ViewStates.Visible;

		public BeigeWallErrorView(LayoutInflater inflater, ViewGroup root, bool attachToRoot = false)
		{
			if(inflater == null)
			{
				throw new ArgumentNullException(nameof(inflater));
			}

			View = inflater.Inflate(layoutId, root, attachToRoot);

			titleView = View.FindViewById<TextView>(Resource.Id.error_view_fragment_error_title);

			messageView = View.FindViewById<TextView>(Resource.Id.error_view_fragment_error_message);

			actionButton = View.FindViewById<Button>(Resource.Id.error_view_fragment_error_action_button);
			// FromEvent attaches a Click handler for each subscriber and removes it when that
			// subscription is disposed; ActionType is read when the click fires, so later changes
			// to it are reflected.
			ActionButtonClicked = Observable.FromEvent<EventHandler, BeigeWallErrorActionType>(
				(Action<BeigeWallErrorActionType> onNextHandler) => (sender, args) => onNextHandler(ActionType),
				(h) => actionButton.Click += h,
				(h) => actionButton.Click -= h
			);
		}

		public void Hide()
		{
			Title = string.Empty;
			Message = string.Empty;
			ActionButtonText = string.Empty;
			ActionType = BeigeWallErrorActionType.None;
			// Invisible, unlike Gone, keeps the layout space of the view. Resetting ActionType to
			// None just before this has already set the button to Gone.
			View.Visibility = ViewStates.Invisible;
		}

		public void Show()
		{
			View.Visibility = ViewStates.Visible;
		}
	}
}
