/*
 * Java-backed holder that caches a store-name button, a text view and an integer position.
 */
using Android.Widget;

namespace QUARENEX.Mobiles.Android.Adapters
{
    class StoreViewHolder : Java.Lang.Object
    {
        public Button btnStoreName
        {
            get;
            set;
        }

        public TextView txtSA
        {
            get;
            set;
        }

        public int Position
        {
            get;
            set;
        }
    }
}
