/*
 * Lists a trip's deliveries with recycled rows. A holder in each row's Tag caches the three text
 * views, so a reused row only has its text replaced. Row ids come from each delivery's Id, not
 * from its position.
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
    /// The deliveries of the driver's trip: order number, address, and status with the time it
    /// was delivered.
    /// </summary>
    internal class DeliveryAdapter : BaseAdapter<DeliveryModel>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        IList<DeliveryModel> _items;

        public DeliveryAdapter(Context context, IList<DeliveryModel> items)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _items = items;
        }

        public override int Count => _items == null ? 0 : _items.Count;

        public override DeliveryModel this[int position] => _items[position];

        public override long GetItemId(int position)
        {
            // Ids follow the delivery's Id, so they stay with the delivery if the list is
            // reordered.
            return this[position].Id;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // A convertView without this holder in its Tag is not reused, and the row layout
                // is inflated again.
                DeliveryAdapterViewHolder holder = convertView?.Tag as DeliveryAdapterViewHolder;
                if (holder == null)
                {
                    holder = new DeliveryAdapterViewHolder();
                    convertView = _layoutInflater.Inflate(Resource.Layout.delivery_item, parent, false);
                    holder.txtOrderId = convertView.FindViewById<TextView>(Resource.Id.txtOrderId);
                    holder.txtAddress = convertView.FindViewById<TextView>(Resource.Id.txtAddress);
                    holder.txtTime = convertView.FindViewById<TextView>(Resource.Id.txtTime);
                    convertView.Tag = holder;
                }
                holder.position = position;

                DeliveryModel delivery = this[position];
                // Example: Position 3, ComputedOrderId 1042 and customer name Customer give "3.
                // Order #1042 Customer".
                holder.txtOrderId.Text = $"{delivery.Position}. Order #{delivery.ComputedOrderId} {delivery.CustomerName}";
                holder.txtAddress.Text = delivery.ShippingAddress;
                // Trim removes the trailing space when DeliveryTime is null or empty, leaving only
                // the status.
                holder.txtTime.Text = $"{delivery.StatusId} {delivery.DeliveryTime}".Trim();
            }
            catch (Exception ex)
            {
                // The context must be an Activity for this cast.
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "DeliveryAdapter.GetView");
            }

            return convertView;
        }
    }
}
