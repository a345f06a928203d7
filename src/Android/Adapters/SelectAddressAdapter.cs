using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Address spinner of the delivery screens: a prompt row first, then the address items, so
    /// position N shows item N - 1.
    /// </summary>
    public class SelectAddressAdapter : BaseAdapter<SelectListItem>
    {
        Context _context;
        IList<SelectListItem> _items;
        string _prompt;

        public SelectAddressAdapter(Context context, IList<SelectListItem> items, CustomerDeliveryType customerDeliveryType)
        {
            _context = context;
            _items = items ?? new List<SelectListItem>();
            _prompt = customerDeliveryType == CustomerDeliveryType.Pickup ? "Select a pickup location" : "Select an address";
        }

        public override int Count => _items.Count + 1;

        /// <summary>
        /// The prompt row has no item.
        /// </summary>
        public override SelectListItem this[int position] => position == 0 ? null : _items[position - 1];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TextView textView = convertView as TextView ?? new TextView(_context);
            textView.Text = position == 0 ? _prompt : _items[position - 1].Text;
            return textView;
        }
    }
}
