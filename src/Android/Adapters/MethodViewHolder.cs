/*
 * Holds the shipping-method name text view and an integer position for one list row.
 */
using Android.Widget;
using Android.Graphics.Drawables;
using Java.Lang;

namespace QUARENEX.Mobiles.Android.Adapters
{
    internal class MethodViewHolder:Java.Lang.Object
    {
        public TextView txtShippingMethodName { get; set; }
       
        public int Position { get; set; }
    }
}
