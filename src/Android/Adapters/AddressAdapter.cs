/*
 * Binds a list of saved addresses to rows, each showing the full name and an address line built
 * from the non-empty address fields. Rows are reused through a holder kept in the view's Tag, so
 * the lookups and the hiding of the delete button happen only when a row is inflated. A failure
 * while binding shows an error dialog, and the row is still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using Object = Java.Lang.Object;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// The customer's saved addresses: name and address of each; a row tap edits it, deleting is
    /// done from the edit form, so the row's delete button is hidden.
    /// </summary>
    public class AddressAdapter : BaseAdapter<AddressModel>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        IList<AddressModel> _addresses;

        public AddressAdapter(Context context, int layoutResourceId, IList<AddressModel> addresses)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _addresses = addresses;
        }

        /// <summary>
        /// A null list counts as empty, so the list view shows no rows instead of failing.
        /// </summary>
        public override int Count => _addresses == null ? 0 : _addresses.Count;

        public override AddressModel this[int position] => _addresses[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // A recycled row carries its holder in Tag. Only when no holder is there is a row
                // inflated and its views looked up.
                AddressAdapterViewHolder holder = convertView?.Tag as AddressAdapterViewHolder;
                if (holder == null)
                {
                    holder = new AddressAdapterViewHolder();
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    holder.txtName = convertView.FindViewById<TextView>(Resource.Id.txtName);
                    holder.txtAddress = convertView.FindViewById<TextView>(Resource.Id.txtAddress);
                    // The delete button is hidden once, at inflation, and recycled rows keep it
                    // hidden.
                    convertView.FindViewById<Button>(Resource.Id.btnDelete).Visibility = ViewStates.Gone;
                    convertView.Tag = holder;
                }

                AddressModel address = this[position];
                holder.txtName.Text = $"{address.FirstName} {address.LastName}";
                // Empty or null parts are dropped before joining, so no stray commas appear. For
                // example, Address1 "A1", City "C" and the rest empty give "A1, C".
                holder.txtAddress.Text = string.Join(", ", new[] { address.Address1, address.Address2, address.City, address.StateProvinceName, address.ZipPostalCode }
                    .Where(x => !string.IsNullOrEmpty(x)));
            }
            catch (Exception ex)
            {
                // The context is cast to Activity for the dialog.
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "AddressAdapter.GetView");
            }

            return convertView;
        }

        /// <summary>
        /// Derives from Java Object so it can be stored in View.Tag.
        /// </summary>
        class AddressAdapterViewHolder : Object
        {
            public TextView txtName { get; set; }
            public TextView txtAddress { get; set; }
        }
    }
}
