/*
 * Feeds an expandable filter list whose groups are the header strings. Each group's children are
 * looked up in the dictionary under that header, so every header needs a matching key. Child text
 * comes from the catalog view model's lookup of the selected category item for each holder, and
 * brand holders add their product count.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Models;
using Object = Java.Lang.Object;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Filter groups (chefs, special attributes, brands) with their choices; a brand shows how
    /// many products it has.
    /// </summary>
    public class FilterAdapter : BaseExpandableListAdapter
    {
        Context _context;
        List<string> _headers;
        Dictionary<string, ObservableCollection<AjaxFilterItemHolder>> _filters;

        public FilterAdapter(Context context, List<string> headers, Dictionary<string, ObservableCollection<AjaxFilterItemHolder>> filters)
        {
            _context = context;
            _headers = headers;
            _filters = filters;
        }

        public override int GroupCount => _headers.Count;

        public override bool HasStableIds => false;

        /// <summary>
        /// A header with no dictionary key throws KeyNotFoundException here.
        /// </summary>
        public override int GetChildrenCount(int groupPosition) => _filters[_headers[groupPosition]].Count;

        public override Object GetGroup(int groupPosition) => _headers[groupPosition];

        /// <summary>
        /// GetChild and GetChildView both go through childText, so the data and the row show the
        /// same string.
        /// </summary>
        public override Object GetChild(int groupPosition, int childPosition) => childText(_filters[_headers[groupPosition]][childPosition]);

        public override long GetGroupId(int groupPosition) => groupPosition;

        /// <summary>
        /// Child ids repeat across groups; HasStableIds is false, so they need not be unique.
        /// </summary>
        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => true;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            TextView textView = convertView as TextView ?? new TextView(_context);
            textView.Text = _headers[groupPosition];
            return textView;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            TextView textView = convertView as TextView ?? new TextView(_context);
            textView.Text = childText(_filters[_headers[groupPosition]][childPosition]);
            return textView;
        }

        string childText(AjaxFilterItemHolder holder)
        {
            var text = ProductCatalogViewModel.Instance.GetSelectedCategoryItemFromHolder(holder).Text;
            // Example: a brand holder whose text is "Brand" and whose Item.Count is 12 shows
            // "Brand (12)"; other holders show the text alone.
            return holder is BrandItemHolder brand ? $"{text} ({brand.Item.Count})" : text;
        }
    }
}
