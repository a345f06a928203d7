/*
 * Shows a delivery's pictures in a RecyclerView, each loaded by Glide, with a Remove overlay that
 * a tap on the picture toggles. Every bind hides the overlay again, so a recycled or rebound tile
 * never starts with it open. Pressing Remove raises RemoveClick with the picture at the tile's
 * current position. Taking it out of the list and notifying are left to the subscriber.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Com.Bumptech.Glide;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// The pictures taken at one delivery; a tap on a picture shows or hides its Remove button.
    /// </summary>
    public class DeliveryPictureAdapter : RecyclerView.Adapter
    {
        public event EventHandler<DeliveryPicture> RemoveClick;
        Context _context;
        LayoutInflater _layoutInflater;
        IList<DeliveryPicture> _pictures;

        public DeliveryPictureAdapter(Context context, IList<DeliveryPicture> pictures)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _pictures = pictures;
        }

        public override int ItemCount => _pictures == null ? 0 : _pictures.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = _layoutInflater.Inflate(Resource.Layout.delivery_picture_item, parent, false);
            // Declared first so the toggle lambda can refer to the holder it is passed to. The
            // lambda only runs on a tap, after the assignment.
            DeliveryPictureAdapterViewHolder viewHolder = null;
            // The position argument is not used; the lambda flips this tile's own overlay between
            // Visible and Gone.
            viewHolder = new DeliveryPictureAdapterViewHolder(itemView, position =>
                viewHolder.removeLayout.Visibility = viewHolder.removeLayout.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible);
            // AdapterPosition is read at press time, so the event carries the picture the tile
            // shows now.
            viewHolder.btnRemove.Click += (sender, e) => RemoveClick?.Invoke(this, _pictures[viewHolder.AdapterPosition]);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                DeliveryPictureAdapterViewHolder pictureHolder = holder as DeliveryPictureAdapterViewHolder;
                Glide.With(_context).Load(ImageHelper.GetImageUrl(_pictures[position].ImageUrl)).Into(pictureHolder.imgPicture);
                // Reset on each bind so an overlay left open on a recycled tile does not carry
                // over to another picture.
                pictureHolder.removeLayout.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "DeliveryPictureAdapter.OnBindViewHolder");
            }
        }
    }
}
