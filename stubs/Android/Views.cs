// Stand-in for Android.Views of Mono.Android: views that keep their state, the layout inflater, window, animations, input methods.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Device;
using Android.Graphics;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum DescendantFocusability
    {
        BeforeDescendants = 0x20000,
        AfterDescendants = 0x40000,
        BlockDescendants = 0x60000
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 0x40000000,
        AtMost = unchecked((int)0x80000000)
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80
    }

    public class View : Java.Lang.Object
    {
        internal object Host;
        ViewTreeObserver observer;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public Context Context { get; }

        public int Id { get; set; }

        internal ViewGroup ParentGroup { get; set; }

        public virtual ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; } = true;

        public bool Focusable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public bool Selected { get; set; }

        public bool NestedScrollingEnabled { get; set; }

        public DescendantFocusability DescendantFocusability { get; set; }

        public float Alpha { get; set; } = 1;

        public Java.Lang.Object Tag { get; set; }

        public int ScrollX { get; private set; }

        public int ScrollY { get; private set; }

        public Resources Resources => Context.Resources;

        public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(-1, -2);

        internal int BackgroundResource { get; private set; }

        internal Color? BackgroundColor { get; private set; }

        internal View Root
        {
            get
            {
                var v = this;
                while (v.ParentGroup != null)
                    v = v.ParentGroup;
                return v;
            }
        }

        internal bool IsAttached => Root.Host != null;

        public IBinder WindowToken => IsAttached ? Phone.WindowToken : null;

        public ViewTreeObserver ViewTreeObserver => Root.observer ??= new ViewTreeObserver();

        public event EventHandler Click;

        public event EventHandler<TouchEventArgs> Touch;

        internal bool HasClickHandler => Click != null;

        public virtual bool PerformClick()
        {
            if (Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public View FindViewById(int id) => id == 0 ? null : Find(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View Find(int id) => Id == id ? this : null;

        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();

        /// <summary>
        /// Always succeeds here, even for a view that is not focusable or not shown; Android
        /// returns false in those cases.
        /// </summary>
        public bool RequestFocus()
        {
            if (Root.Host is Android.App.Activity activity)
                activity.CurrentFocus = this;
            return true;
        }

        /// <summary>
        /// Both this and GetLocationInWindow give zeros in this stub, while Android reports the
        /// view's bounds in its parent and its position in the window.
        /// </summary>
        public void GetHitRect(Rect outRect) => outRect.Set(0, 0, 0, 0);

        public void GetLocationInWindow(int[] outLocation)
        {
            outLocation[0] = 0;
            outLocation[1] = 0;
        }

        public void ScrollTo(int x, int y)
        {
            int oldX = ScrollX, oldY = ScrollY;
            ScrollX = x;
            ScrollY = y;
            if (x != oldX || y != oldY)
                OnScrollChanged(x, y, oldX, oldY);
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
        }

        // The device sends no touches; a view that handles none answers false.
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        // Nothing is drawn, so nothing is measured: sizes stay 0 and a layout request does nothing.
        public virtual void RequestLayout()
        {
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public int Width => 0;

        public int Height => 0;

        public int PaddingLeft => 0;

        public int PaddingRight => 0;

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;

            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
        }

        public void SetBackgroundColor(Color color) => BackgroundColor = color;

        public void SetBackgroundResource(int resid) => BackgroundResource = resid;

        /// <summary>
        /// Does nothing here, while Android runs the animation on the view.
        /// </summary>
        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
        }

        public override string ToString() => GetType().Name + (Id != 0 ? " " + AppResources.Name("Id", Id) : "");

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    public abstract class ViewGroup : View
    {
        internal readonly List<View> Views = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ChildCount => Views.Count;

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        internal override IEnumerable<View> Children => Views;

        public View GetChildAt(int index) => index >= 0 && index < Views.Count ? Views[index] : null;

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            // Android throws IllegalStateException with this message, not
            // IllegalArgumentException, so code that catches one type behaves differently.
            if (child.ParentGroup != null)
                throw new Java.Lang.IllegalArgumentException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.ParentGroup = this;
            // An index past the end appends here; Android throws IndexOutOfBoundsException for it,
            // and only a negative index means append.
            if (index < 0 || index > Views.Count)
                Views.Add(child);
            else
                Views.Insert(index, child);
        }

        public virtual void RemoveView(View view)
        {
            if (Views.Remove(view))
                view.ParentGroup = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var v in Views)
                v.ParentGroup = null;
            Views.Clear();
        }

        bool layoutPending;

        // As on Android, a layout asked for is done once, at the next pass after the current callback.
        internal void ScheduleLayout()
        {
            if (layoutPending)
                return;
            layoutPending = true;
            Phone.Post(() =>
            {
                layoutPending = false;
                Layout();
            });
        }

        internal virtual void Layout()
        {
        }

        // A row an adapter made becomes this group's child, leaving any parent it had.
        internal void AttachRow(View row)
        {
            row.ParentGroup?.RemoveView(row);
            row.ParentGroup = this;
        }

        internal override View Find(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in Children)
            {
                var found = child.Find(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width;
            public int Height;
        }
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        EventHandler globalLayout;

        public event EventHandler GlobalLayout
        {
            add
            {
                globalLayout += value;
                // Each subscription posts one raising of the event to every handler added by then,
                // and nothing else raises it; Android raises it after each global layout pass.
                Phone.Post(() => globalLayout?.Invoke(this, EventArgs.Empty));
            }
            remove => globalLayout -= value;
        }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        /// <summary>
        /// Coordinates are always 0 here, while Android gives the touch position.
        /// </summary>
        public float GetX() => 0;

        public float GetY() => 0;
    }

    public abstract class Window : Java.Lang.Object
    {
        internal WindowManagerFlags Flags;

        internal static Window Create() => new PhoneWindow();

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        /// <summary>
        /// Ignored in this stub, while Android sets the window background.
        /// </summary>
        public void SetBackgroundDrawableResource(int resId)
        {
        }

        sealed class PhoneWindow : Window
        {
        }
    }

    public abstract class LayoutInflater : Java.Lang.Object
    {
        public static LayoutInflater From(Context context) => context is Android.App.Activity activity ? activity.LayoutInflater : new Inflater(context, null);

        internal static LayoutInflater Create(Context context, AndroidX.Fragment.App.FragmentManager fragments) => new Inflater(context, fragments);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => LayoutBuilder.Inflate((Inflater)this, resource, root, attachToRoot);

        internal sealed class Inflater : LayoutInflater
        {
            internal readonly Context Context;
            internal readonly AndroidX.Fragment.App.FragmentManager Fragments;

            public Inflater(Context context, AndroidX.Fragment.App.FragmentManager fragments)
            {
                Context = context;
                Fragments = fragments;
            }
        }
    }
}

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
        internal sealed class Loaded : Animation
        {
        }
    }

    public class AnimationUtils : Java.Lang.Object
    {
        /// <summary>
        /// The id is never looked up, so an unknown id still gives an animation; Android throws
        /// Resources.NotFoundException.
        /// </summary>
        public static Animation LoadAnimation(Context context, int id) => new Animation.Loaded();
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1
    }

    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2
    }

    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
        NextInputMethod = 0x8000000
    }

    // The keyboard is only drawn: it shows when an edit field is focused and hides when asked.
    public sealed class InputMethodManager : Java.Lang.Object
    {
        static bool shown;

        public bool IsAcceptingText => shown;

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShown = shown;
            shown = false;
            return wasShown;
        }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            shown = true;
            return true;
        }

        internal static void Focused() => shown = true;
    }
}

namespace Android.Views
{
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }

        /// <summary>
        /// The inner exception is dropped, so InnerException stays null; Android's InflateException
        /// keeps it as the cause.
        /// </summary>
        public InflateException(string message, Exception inner) : base(message + "")
        {
        }
    }
}
