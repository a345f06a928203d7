/*
 * Lists navigation categories for the left menu, reusing convertView as given and finding its text
 * view on each call. A row counts as selected when its own item says so or when its category id
 * equals the view model's SelectedCategoryId. Selected rows take the theme colour and all other
 * rows are painted white, which also clears the old colour from a recycled row.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Left-menu list of categories; the selected category's row takes the theme's selection colour.
    /// </summary>
    public class FilterMenuAdapter : BaseAdapter<NavigationMenuCategoryItemHolder>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        IList<NavigationMenuCategoryItemHolder> _items;
        /// <summary>
        /// May be null, in which case only each item's IsSelected decides the highlight.
        /// </summary>
        FilterMenuViewModel _filterMenuViewModel;

        public FilterMenuAdapter(Context context, int layoutResourceId, IList<NavigationMenuCategoryItemHolder> items, FilterMenuViewModel filterMenuViewModel)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _items = items;
            _filterMenuViewModel = filterMenuViewModel;
        }

        public override int Count => _items == null ? 0 : _items.Count;

        public override NavigationMenuCategoryItemHolder this[int position] => _items[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // A convertView is reused without checking its layout, so it must come from this
                // adapter's row layout.
                if (convertView == null)
                {
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                }

                var txtMenu = convertView.FindViewById<TextView>(Resource.Id.txtMenu);
                NavigationMenuCategoryModel item = this[position].Item;
                txtMenu.Text = item.Title;
                // Example: with SelectedCategoryId 7, the row for category 7 is highlighted even
                // if its IsSelected is false.
                bool selected = item.IsSelected || (_filterMenuViewModel != null && item.CategoryId == _filterMenuViewModel.SelectedCategoryId);
                convertView.SetBackgroundColor(selected ? GraphicsHelper.GetThemeColor(_context, CustomThemes.Instance.Header.SelectedParametersColor) : Color.White);
            }
            catch (Exception ex)
            {
                // The context must be an Activity for this cast.
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "FilterMenuAdapter.GetView");
            }

            return convertView;
        }
    }
}
