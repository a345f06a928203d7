/*
 * Holds the selected image, the deselected image and the time text view of one time-slot row, with
 * no position field.
 */
using Android.Widget;
using Java.Lang;
using System;

namespace QUARENEX.Mobiles.Android.Adapters
{
    internal class TimeSlotAdapterViewHolder : Java.Lang.Object
    {
        public ImageView imgSelected { get; set; }
        public ImageView imgDeselected { get; set; }
        public TextView txtTime { get; set; }
    }
}
