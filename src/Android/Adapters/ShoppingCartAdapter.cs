/*
 * Lays the cart out as a list of sections, each a row with a heading and a grid bound to that
 * section's own CartListItemAdapter. The owner builds the sections with ClearSections and then
 * AddSection calls, in display order. The indexer returns a section's item adapter, not a cart
 * item. Rows reuse a holder in the View Tag, and any binding error is shown in a dialog that needs
 * an Activity context.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using Object = Java.Lang.Object;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// The cart by sections: one row per category, holding its name and the grid of its items
    /// drawn by that section's CartListItemAdapter.
    /// </summary>
    public class ShoppingCartAdapter : BaseAdapter<CartListItemAdapter>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        /// <summary>
        /// A list of pairs, not a dictionary: keys may repeat, and the order of AddSection calls is
        /// the order on screen.
        /// </summary>
        readonly List<KeyValuePair<string, CartListItemAdapter>> _sections = new List<KeyValuePair<string, CartListItemAdapter>>();

        public ShoppingCartAdapter(Context context)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
        }

        public void ClearSections()
        {
            _sections.Clear();
        }

        public void AddSection(string key, CartListItemAdapter adapter)
        {
            _sections.Add(new KeyValuePair<string, CartListItemAdapter>(key, adapter));
        }

        public override int Count => _sections.Count;

        public override CartListItemAdapter this[int position] => _sections[position].Value;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                ShoppingCartSectionViewHolder holder = convertView?.Tag as ShoppingCartSectionViewHolder;
                if (holder == null)
                {
                    holder = new ShoppingCartSectionViewHolder();
                    convertView = _layoutInflater.Inflate(Resource.Layout.cart_section, parent, false);
                    holder.txtSectionName = convertView.FindViewById<TextView>(Resource.Id.txt_cart_section_name);
                    holder.gvCartList = convertView.FindViewById<ExpandableGridView>(Resource.Id.gvCartList);
                    // Set once when the row is inflated; reused rows keep the setting.
                    holder.gvCartList.SetExpandedHeight(true);
                    convertView.Tag = holder;
                }

                holder.txtSectionName.Text = _sections[position].Key;
                // Setting the adapter on every bind lets a reused row switch to the grid of the
                // section it now shows.
                holder.gvCartList.Adapter = _sections[position].Value;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "ShoppingCartAdapter.GetView");
            }

            return convertView;
        }

        class ShoppingCartSectionViewHolder : Object
        {
            public TextView txtSectionName { get; set; }
            public ExpandableGridView gvCartList { get; set; }
        }
    }
}
