/*
 * Holds the row layout, icon, title and detail views of one user-menu item, as plain settable
 * properties with no logic.
 */
using Android.Widget;
using Java.Lang;

namespace QUARENEX.Mobiles.Android.Adapters
{
    internal class UserMenuAdapterViewHolder: Java.Lang.Object
    {
        public LinearLayout layoutItem { get; set; }
        public ImageView imgIcon { get; set; }
        public TextView txtTitle { get; set; }
        public TextView txtDetail { get; set; }
    }
}
