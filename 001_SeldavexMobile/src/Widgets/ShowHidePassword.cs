/*
 * A compound password field that inflates an edit text and a show/hide button into itself. While
 * attached to a window it subscribes to the button's click and focus events, and it disposes both
 * together on detach. A click swaps the button label and the edit text's input type between
 * visible and masked password while keeping the selection. Each draw pads the edit text's end by
 * the button's width plus a fixed gap, so typed text does not run under the button.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Seldavex.Mobile.Widgets
{
	public class ShowHidePassword : FrameLayout
	{
		public Button Button { get; private set; }

		public EditText EditText { get; private set; }

		/// <summary>
		/// The gap is in density-independent pixels and is converted to pixels once, in Initialize.
		/// </summary>
		readonly int editTextPaddingEndInDp = 8;

		int editTextPaddingEndInPx = 0;

		/// <summary>
		/// Starts as the empty disposable, so OnDetachedFromWindow has something to dispose even if
		/// the attach code never ran.
		/// </summary>
		IDisposable disposable = Disposable.Empty;

		/// <summary>
		/// This JNI constructor skips Initialize, so Button and EditText stay null when the object
		/// is made this way.
		/// </summary>
		public ShowHidePassword(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{

		}

		public ShowHidePassword(Context context)
			: base(context)
		{
			Initialize(context);
		}

		public ShowHidePassword(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Initialize(context);
		}

		public ShowHidePassword(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Initialize(context);
		}

		private void Initialize(Context context)
		{
			var layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

			var controlView = layoutInflater.Inflate(Resource.Layout.show_hide_password, this, attachToRoot: true);

			EditText = FindViewById<EditText>(Resource.Id.show_hide_password_edit_text);
			Button = FindViewById<Button>(Resource.Id.show_hide_password_button);

			var displayMetrics = Resources.DisplayMetrics;

			// ApplyDimension scales by display density, for example 8dp at density 2.0 gives 16
			// px; the cast drops any fraction.
			editTextPaddingEndInPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, editTextPaddingEndInDp, displayMetrics);

			// Enables OnDraw to be called.
			SetWillNotDraw(willNotDraw: false);
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();

			var buttonClicked = Observable.FromEventPattern(handler => Button.Click += handler,
			                                                handler => Button.Click -= handler)
										  .Subscribe(_ => OnButtonClicked());

			var buttonFocusChanged = Observable.FromEventPattern<View.FocusChangeEventArgs>
			                                            (handler => Button.FocusChange += handler,
			                                             handler => Button.FocusChange -= handler)
											   .Subscribe(e => OnButtonFocusChanged(e.EventArgs));

			var innerDisposable = new CompositeDisposable();
			innerDisposable.Add(buttonClicked);
			innerDisposable.Add(buttonFocusChanged);
			// The field is replaced on each attach; the previous composite was disposed on the
			// last detach.
			disposable = innerDisposable;
		}

		protected override void OnDetachedFromWindow()
		{
			disposable.Dispose();

			base.OnDetachedFromWindow();
		}

		protected override void OnDraw(Canvas canvas)
		{
			AdjustPasswordPadding();

			base.OnDraw(canvas);
		}

		private void OnButtonClicked()
		{
			var selStart = EditText.SelectionStart;
			var selEnd = EditText.SelectionEnd;

			// The mode is read from the button's current label: the show text reveals the password
			// and switches the label to hide, and any other label masks the text.
			if ((Button.Text).ToString().Equals(this.Resources.GetString(Resource.String.show)))
			{
				Button.Text = this.Resources.GetString(Resource.String.hide);
				EditText.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
			}
			else
			{
				Button.Text = this.Resources.GetString(Resource.String.show);
				EditText.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
			}

			// The selection captured before the input type change is restored here.
			EditText.SetSelection(selStart, selEnd);
		}

		private void OnButtonFocusChanged(View.FocusChangeEventArgs e)
		{
			// When the button takes focus, focus is handed to the edit text, so the field stays
			// the one being edited.
			if(e.HasFocus)
			{
				EditText.RequestFocus();
			}
		}

		private void AdjustPasswordPadding()
		{
			var width = Button.Width;

			// For example, a button 120 px wide with a 16 px gap gives 136 px end padding; start,
			// top and bottom keep their values. Because this runs on every draw, it follows
			// changes in the button's width.
			EditText.SetPadding(EditText.PaddingStart,
			                     EditText.PaddingTop,
			                     editTextPaddingEndInPx + width,
			                     EditText.PaddingBottom);
		}
	}
}
