/*
 * Forwards every scroll offset change of a ScrollView to subscribers as an event that carries the
 * new and the previous left and top offsets. The event is raised only after the base view has
 * handled the change.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace QUARENEX.Mobiles.Android.Custom
{
    /// <summary>
    /// A ScrollView that tells its listeners each time it scrolls.
    /// </summary>
    public class UsefulScrollView : ScrollView
    {
        public event EventHandler<UsefulScrollEventArgs> ScrollEventHandler;

        public UsefulScrollView(Context context) : base(context)
        {
        }

        public UsefulScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            // Raised after the base call. With no subscribers, the null-conditional skips the
            // event and no argument object is created.
            ScrollEventHandler?.Invoke(this, new UsefulScrollEventArgs(l, t, oldl, oldt));
        }
    }

    public class UsefulScrollEventArgs : EventArgs
    {
        public int X { get; }
        public int Y { get; }
        public int OldX { get; }
        public int OldY { get; }

        /// <summary>
        /// The offsets are in pixels, as the base passes them. For example, scrolling down 30 from
        /// the top gives Y 30 and OldY 0.
        /// </summary>
        public UsefulScrollEventArgs(int x, int y, int oldX, int oldY)
        {
            X = x;
            Y = y;
            OldX = oldX;
            OldY = oldY;
        }
    }
}
