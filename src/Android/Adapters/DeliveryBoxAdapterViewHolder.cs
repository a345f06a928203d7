/*
 * Holds the check image, the box-number text view and an integer position for one box row.
 */
using Android.Widget;
using System;

namespace QUARENEX.Mobiles.Android.Adapters
{
    internal class DeliveryBoxAdapterViewHolder :Java.Lang.Object
    {
        public ImageView imgCheck { get; set; }
        public TextView txtBoxNumber { get; set; }
        public int position { get; set; }
    }
}
