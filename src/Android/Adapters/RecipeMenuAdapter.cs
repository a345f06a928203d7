/*
 * Binds a list of menu category holders to rows that show each item's title. The selected item's
 * row is painted in the theme's selected-parameters color and every other row white. Rows are
 * reused through a holder kept in the row's Tag, and binding errors go to an error dialog, which
 * needs the context to be an Activity.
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
    /// Left-menu list of recipe categories. A null list shows no rows.
    /// </summary>
    public class RecipeMenuAdapter : BaseAdapter<RecipeNavigationMenuCategoryItemHolder>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        /// <summary>
        /// Held by reference; Count and the indexer read it on every call.
        /// </summary>
        IList<RecipeNavigationMenuCategoryItemHolder> _items;

        public RecipeMenuAdapter(Context context, int layoutResourceId, IList<RecipeNavigationMenuCategoryItemHolder> items)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _items = items;
        }

        public override int Count => _items == null ? 0 : _items.Count;

        public override RecipeNavigationMenuCategoryItemHolder this[int position] => _items[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // A row of another adapter (the list's previous one) is not reused.
                RecipeMenuAdapterViewHolder holder = convertView?.Tag as RecipeMenuAdapterViewHolder;
                if (holder == null)
                {
                    holder = new RecipeMenuAdapterViewHolder();
                    // Inflated with attachToRoot false so the list adds the row itself.
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    holder.txtMenu = convertView.FindViewById<TextView>(Resource.Id.txtMenu);
                    convertView.Tag = holder;
                }

                var item = this[position].Item;
                holder.txtMenu.Text = item.Title;
                // The color is set on every bind, not only for selected rows, so a reused row that
                // was selected turns white again.
                convertView.SetBackgroundColor(item.IsSelected ? GraphicsHelper.GetThemeColor(_context, CustomThemes.Instance.Header.SelectedParametersColor) : Color.White);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "RecipeMenuAdapter.GetView");
            }

            return convertView;
        }
    }
}
