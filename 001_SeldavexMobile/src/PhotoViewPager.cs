/*
 * ViewPager whose OnInterceptTouchEvent returns false when the base implementation throws, so the
 * exception does not escape and the gesture is not intercepted.
 */
using System;
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace Seldavex.Mobile
{
    public class PhotoViewPager : ViewPager
    {
        public PhotoViewPager(Context context) : base(context)
        {
        }

        public PhotoViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            try
            {
                return base.OnInterceptTouchEvent(ev);
            }
            catch(Exception)
            {
                // False leaves the event to the child views.
                return false;
            }
        }
    }
}
