using Android.Widget;

namespace QUARENEX.Mobiles.Android.Helpers
{
    public static class UIHelper
    {
        /// <summary>
        /// Sizes a list inside a scroll view to show all its rows: one itemHeight per row plus
        /// extraHeight.
        /// </summary>
        public static void SetListViewHeightBasedOnChildren(AbsListView listView, int extraHeight, int itemHeight)
        {
            var adapter = listView.Adapter;
            if (adapter == null)
            {
                return;
            }

            var layoutParams = listView.LayoutParameters;
            layoutParams.Height = adapter.Count * itemHeight + extraHeight;
            listView.LayoutParameters = layoutParams;
            listView.RequestLayout();
        }
    }
}
