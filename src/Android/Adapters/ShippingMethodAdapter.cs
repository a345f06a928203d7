/*
 * Shows the shipping methods as rows of a layout chosen by the caller, each with the method's name
 * and, when present, its fee in parentheses. A null method list is replaced by an empty one, so
 * the spinner then has no rows. Rows are reused through a holder in the View Tag, and binding
 * errors go to an error dialog that needs an Activity context.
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
    /// Spinner of shipping methods: name and fee of each.
    /// </summary>
    public class ShippingMethodAdapter : BaseAdapter<CheckoutShippingMethodModel.ShippingMethodModel>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        List<CheckoutShippingMethodModel.ShippingMethodModel> _methods;

        public ShippingMethodAdapter(Context context, int layoutResourceId, List<CheckoutShippingMethodModel.ShippingMethodModel> methods)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _methods = methods ?? new List<CheckoutShippingMethodModel.ShippingMethodModel>();
        }

        public override int Count => _methods.Count;

        public override CheckoutShippingMethodModel.ShippingMethodModel this[int position] => _methods[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                MethodViewHolder holder = convertView?.Tag as MethodViewHolder;
                if (holder == null)
                {
                    holder = new MethodViewHolder();
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    holder.txtShippingMethodName = convertView.FindViewById<TextView>(Resource.Id.txtShippingMethodName);
                    convertView.Tag = holder;
                }

                // The position is stored in the holder on every bind, so a reused row carries the
                // position it now shows.
                holder.Position = position;
                var method = _methods[position];
                // For example, Name "Ground" and Fee "$5.00" give "Ground ($5.00)"; a null or
                // empty Fee gives just "Ground".
                holder.txtShippingMethodName.Text = string.IsNullOrEmpty(method.Fee) ? method.Name : $"{method.Name} ({method.Fee})";
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "ShippingMethodAdapter.GetView");
            }

            return convertView;
        }
    }
}
