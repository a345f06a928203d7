using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace QUARENEX.Mobiles.Android.Custom
{
    /// <summary>
    /// A GridView that, when expanded, takes the full height of its rows instead of scrolling,
    /// so it can sit inside a scroll view.
    /// </summary>
    public class ExpandableGridView : GridView
    {
        private bool _expanded;

        public ExpandableGridView(Context context) : base(context)
        {
        }

        public ExpandableGridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetExpandedHeight(bool expanded)
        {
            _expanded = expanded;
            RequestLayout();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (_expanded)
            {
                // The largest size a measure spec holds, so every row is measured.
                int expandSpec = View.MeasureSpec.MakeMeasureSpec(int.MaxValue >> 2, MeasureSpecMode.AtMost);
                base.OnMeasure(widthMeasureSpec, expandSpec);
                LayoutParameters.Height = MeasuredHeight;
            }
            else
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
        }
    }
}
