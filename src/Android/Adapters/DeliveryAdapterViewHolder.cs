/*
 * Holds the three text views of one delivery row and an integer position, with no logic of its
 * own.
 */
using Android.Widget;

namespace QUARENEX.Mobiles.Android.Adapters
{
    internal class DeliveryAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtOrderId { get; set; }
        public TextView txtAddress { get; set; }
        public TextView txtTime { get; set; }
        public int position { get; set; }
    }
}
