using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace QUARENEX.Mobiles.Android.Custom
{
    /// <summary>
    /// A ViewPager that ignores swipes: its pages change only when CurrentItem is set.
    /// </summary>
    public class NonSwipeableViewPager : ViewPager
    {
        public NonSwipeableViewPager(Context context) : base(context)
        {
        }

        public NonSwipeableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }
    }
}
