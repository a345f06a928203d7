/*
 * Lists a delivery's boxes with recycled rows. Each row shows "Box" and the box number and shows a
 * check image only for a delivered box. A holder in the row's Tag caches the two views.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// The boxes of one delivery, each with its number and a check once it is handed over.
    /// </summary>
    internal class DeliveryBoxAdapter : BaseAdapter<DeliveryBox>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        IList<DeliveryBox> _items;

        public DeliveryBoxAdapter(Context context, IList<DeliveryBox> items)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _items = items;
        }

        public override int Count => _items == null ? 0 : _items.Count;

        public override DeliveryBox this[int position] => _items[position];

        public override long GetItemId(int position)
        {
            // Ids are positions, so they shift if the list changes.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // A row is reused only when its Tag holds this adapter's holder, and otherwise it
                // is inflated fresh.
                DeliveryBoxAdapterViewHolder holder = convertView?.Tag as DeliveryBoxAdapterViewHolder;
                if (holder == null)
                {
                    holder = new DeliveryBoxAdapterViewHolder();
                    convertView = _layoutInflater.Inflate(Resource.Layout.delivery_box_item, parent, false);
                    holder.imgCheck = convertView.FindViewById<ImageView>(Resource.Id.imgCheck);
                    holder.txtBoxNumber = convertView.FindViewById<TextView>(Resource.Id.txtBoxNumber);
                    convertView.Tag = holder;
                }
                holder.position = position;

                DeliveryBox box = this[position];
                // Example: BoxNumber 2 shows "Box 2".
                holder.txtBoxNumber.Text = $"Box {box.BoxNumber}";
                // Invisible rather than Gone keeps the check's space, so the row layout is the
                // same whether or not the box is delivered. Setting it on every bind also clears a
                // recycled row's old check.
                holder.imgCheck.Visibility = box.IsDelivered ? ViewStates.Visible : ViewStates.Invisible;
            }
            catch (Exception ex)
            {
                // The context must be an Activity for this cast.
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "DeliveryBoxAdapter.GetView");
            }

            return convertView;
        }
    }
}
