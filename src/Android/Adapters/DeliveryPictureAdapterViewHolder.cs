/*
 * A RecyclerView holder for one picture item. Its constructor finds the picture, the remove layout
 * and the remove button inside the item view, and routes a tap on the item to the caller's
 * callback.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using System;
using AndroidX.RecyclerView.Widget;

namespace QUARENEX.Mobiles.Android.Adapters
{
    class DeliveryPictureAdapterViewHolder : RecyclerView.ViewHolder 
    {
        public ImageView imgPicture { get; set; }
        public RelativeLayout removeLayout { get; set; }
        public Button btnRemove { get; set; }
        public DeliveryPictureAdapterViewHolder(View itemView, Action<int> listener): base(itemView)
        {
            imgPicture = itemView.FindViewById<ImageView>(Resource.Id.imgPicture);
            removeLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.removeLayout);
            btnRemove = itemView.FindViewById<Button>(Resource.Id.btnRemove);
            // AdapterPosition is read when the tap happens rather than when the holder is built,
            // so it follows moved items; it can be -1 when the holder has no current position.
            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
