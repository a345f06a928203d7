/*
 * Fills a grid with one tile per recipe holder. The tile's image is the holder's catalog picture,
 * loaded by Glide with the theme placeholder and a SquareTransform. Its caption is the catalog
 * title passed through StringHelper.GetHtml. Rows are recycled through a holder in the View Tag so
 * views are found only on inflation, and binding errors are reported in an error dialog that
 * requires an Activity context.
 */
using System;
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using Object = Java.Lang.Object;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Grid adapter for recipe tiles.
    /// </summary>
    public class RecipeProductAdapter : BaseAdapter<RecipeProductItemHolder>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        /// <summary>
        /// Held by reference, so Count follows additions to and removals from the collection.
        /// </summary>
        ObservableCollection<RecipeProductItemHolder> _recipeHolders;

        public RecipeProductAdapter(Context context, int layoutResourceId, ObservableCollection<RecipeProductItemHolder> recipeHolders)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _recipeHolders = recipeHolders;
        }

        public override int Count => _recipeHolders == null ? 0 : _recipeHolders.Count;

        public override RecipeProductItemHolder this[int position] => _recipeHolders[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // A row of another adapter (the list's previous one) is not reused.
                RecipeProductAdapterViewHolder holder = convertView?.Tag as RecipeProductAdapterViewHolder;
                if (holder == null)
                {
                    holder = new RecipeProductAdapterViewHolder();
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    holder.imgProduct = convertView.FindViewById<ImageView>(Resource.Id.imgProduct);
                    holder.txtTitle = convertView.FindViewById<TextView>(Resource.Id.txtTitle);
                    convertView.Tag = holder;
                }

                // Item.Catalog carries the recipe's list fields; the same holder type backs the
                // pages of RecipeDetailAdapter.
                RecipeListItemModel item = this[position].Item.Catalog;
                // The transform is added to the same options as the placeholder, so each tile
                // image passes through SquareTransform before display.
                Glide.With(_context)
                    .Load(ImageHelper.GetImageUrl(item.PictureUrl))
                    .Apply(RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder).Transform(new SquareTransform(_context)))
                    .Into(holder.imgProduct);
                holder.txtTitle.TextFormatted = StringHelper.GetHtml(item.Title);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "RecipeProductAdapter.GetView");
            }

            return convertView;
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag only holds Java objects.
        /// </summary>
        class RecipeProductAdapterViewHolder : Object
        {
            public ImageView imgProduct { get; set; }
            public TextView txtTitle { get; set; }
        }
    }
}
