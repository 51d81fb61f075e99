using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Seldavex.Mobile
{
    /// <summary>
    /// Drop-in replacement for a CheckBox that can be centered inside a FrameLayout.
    /// </summary>
    public class CenterableCheckBox : CheckBox
    {
        /// <summary>
        /// The intact backward-compatible drawable.
        /// </summary>
        protected Drawable backwardCompatibleDrawable;


        public CenterableCheckBox(Context context) : base(context)
        {
        }

        protected CenterableCheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CenterableCheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CenterableCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public CenterableCheckBox(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public override void SetButtonDrawable(Drawable drawable)
        {
            // The drawable is kept so OnDraw can draw it centered; both overloads end up here.
            backwardCompatibleDrawable = drawable;
            base.SetButtonDrawable(drawable);
        }

        public override void SetButtonDrawable(int resId)
        {
            Drawable drawable = ContextCompat.GetDrawable(Context, resId);
            SetButtonDrawable(drawable);
        }

        /// <summary>
        /// A wrapper around the callback provided by Android.  The wrapper can be used to effectively center
        /// the Drawable button if the CheckBox has its Gravity set to Gravity.Center or similar.  Otherwise,
        /// the original Android button behavior/drawing will occur.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            Drawable d = backwardCompatibleDrawable;
            // HasFlag is also true for Center_vertical- or Center_horizontal-only gravities that
            // share bits with Center. Any other gravity uses the default drawing.
            bool hasCenterGravity = Gravity.HasFlag(GravityFlags.Center);
            if (d != null && hasCenterGravity)
            {
                // The following description just applies to DRAWABLE BACKGROUND states.
                d.SetState(GetDrawableState());

                int height = d.IntrinsicHeight;
                int width = d.IntrinsicWidth;

                // Set the offsets for the border so that it is centered vertically.
                int topOffset = (Height - height) / 2;
                int bottomOffset = topOffset + height;

                // Set the offsets for the button so that it is centered horizontally.
                int leftOffset = (Width - width) / 2;
                int rightOffset = leftOffset + width;

                // Set the bounds of the checkbox background.
                d.SetBounds(leftOffset, topOffset, rightOffset, bottomOffset);

                // Draw the background from its original position.
                int scrollX = ScrollX;
                int scrollY = ScrollY;
                if (scrollX == 0 && scrollY == 0)
                {
                    d.Draw(canvas);
                }
                else
                {
                    // Shift the drawable back (on top of the Android CheckBox drawn button) so that we
                    // can see it, and then shift it back to its original position (centered) again.
                    canvas.Translate(scrollX, scrollY);
                    d.Draw(canvas);
                    canvas.Translate(-scrollX, -scrollY);
                }
            }
            else
            {
                base.OnDraw(canvas);
            }
        }
    }
}
