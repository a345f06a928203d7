using System.Collections.Generic;
using Android.Content;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Left-menu breadcrumbs; rows as in FilterMenuAdapter, in the header row layout. Its own type
    /// tells LeftMenuFragment that the product menu is shown.
    /// </summary>
    public class FilterMenuHederAdapter : FilterMenuAdapter
    {
        public FilterMenuHederAdapter(Context context, int layoutResourceId, IList<NavigationMenuCategoryItemHolder> items, FilterMenuViewModel filterMenuViewModel)
            : base(context, layoutResourceId, items, filterMenuViewModel)
        {
        }
    }
}
