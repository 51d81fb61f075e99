/*
 * Compound error widget: each context constructor inflates the error_view layout into this
 * LinearLayout and keeps references to its title, message and action button for callers to fill.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Seldavex.Mobile;

namespace Seldavex.Mobile
{
    public class ErrorView : LinearLayout
    {
        public TextView TitleView { get; private set; }

        public TextView MessageView { get; private set; }

        public Button ActionButton { get; private set; }

        /// <summary>
        /// Used by the runtime to wrap an existing Java object; it skips Initialize, so the three
        /// view properties stay null on this path.
        /// </summary>
        public ErrorView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ErrorView(Context context) : base(context)
        {
            Initialize(context);
        }

        public ErrorView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public ErrorView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            var inflater = (LayoutInflater)(context.GetSystemService(Context.LayoutInflaterService));
            // Attaching to this layout makes the inflated children its own, so the FindViewById
            // calls below search them.
            inflater.Inflate(Resource.Layout.error_view, this, true);
            TitleView = FindViewById<TextView>(Resource.Id.error_view_fragment_error_title);
            MessageView = FindViewById<TextView>(Resource.Id.error_view_fragment_error_message);
            ActionButton = FindViewById<Button>(Resource.Id.error_view_fragment_error_action_button);
        }
    }
}
