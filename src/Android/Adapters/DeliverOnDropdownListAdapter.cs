/*
 * Feeds a spinner from a select list and draws each entry as a bare TextView holding its Text; a
 * null list becomes an empty one, so Count never throws.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Spinner adapter over a select list: each row shows an item's Text; positions match the
    /// list's indexes.
    /// </summary>
    public class DeliverOnDropdownListAdapter : BaseAdapter<SelectListItem>
    {
        Context _context;
        IList<SelectListItem> _items;

        public DeliverOnDropdownListAdapter(Context context, IList<SelectListItem> items)
        {
            _context = context;
            _items = items ?? new List<SelectListItem>();
        }

        public override int Count => _items.Count;

        public override SelectListItem this[int position] => _items[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Spinner dropdown rows come from here too, because BaseAdapter's default GetDropDownView
        /// delegates to GetView.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is reused only when it is a TextView, which every view this method
            // returns is.
            TextView textView = convertView as TextView ?? new TextView(_context);
            textView.Text = _items[position].Text;
            return textView;
        }
    }
}
