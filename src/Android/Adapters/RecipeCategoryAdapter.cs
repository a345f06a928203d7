/*
 * Feeds a grid with one tile per category holder. Each tile loads the item's picture through
 * Glide, showing the theme placeholder until the image arrives, and shows the item's title, or its
 * name when the title is empty. Rows are recycled through a view holder stored in the row's Tag,
 * so the two child views are looked up only when a row is first inflated. Any failure while
 * binding is shown in an error dialog, which needs the context to be an Activity.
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
    /// Grid adapter for recipe category tiles.
    /// </summary>
    public class RecipeCategoryAdapter : BaseAdapter<RecipeCategoryItemHolder>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        /// <summary>
        /// Kept by reference, so items added to the collection later are counted without creating a
        /// new adapter.
        /// </summary>
        ObservableCollection<RecipeCategoryItemHolder> _categoryHolders;

        public RecipeCategoryAdapter(Context context, int layoutResourceId, ObservableCollection<RecipeCategoryItemHolder> categoryHolders)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _categoryHolders = categoryHolders;
        }

        public override int Count => _categoryHolders == null ? 0 : _categoryHolders.Count;

        public override RecipeCategoryItemHolder this[int position] => _categoryHolders[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // A row of another adapter (the list's previous one) is not reused.
                RecipeCategoryAdapterViewHolder holder = convertView?.Tag as RecipeCategoryAdapterViewHolder;
                if (holder == null)
                {
                    // First use of a row: inflate it without attaching it to the parent, since the
                    // grid attaches it itself. Look the views up once and keep them in the Tag so
                    // later reuse skips FindViewById.
                    holder = new RecipeCategoryAdapterViewHolder();
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    holder.imgCategory = convertView.FindViewById<ImageView>(Resource.Id.imgCategory);
                    holder.txtCategoryName = convertView.FindViewById<TextView>(Resource.Id.txtCategoryName);
                    convertView.Tag = holder;
                }

                RecipeCategoryListItemModel item = this[position].Item;
                Glide.With(_context)
                    .Load(ImageHelper.GetImageUrl(item.PictureUrl))
                    .Apply(RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder))
                    .Into(holder.imgCategory);
                // Title wins unless it is null or empty; for example, Title "" and Name "Soups"
                // give "Soups".
                holder.txtCategoryName.TextFormatted = StringHelper.GetHtml(string.IsNullOrEmpty(item.Title) ? item.Name : item.Title);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "RecipeCategoryAdapter.GetView");
            }

            return convertView;
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag only holds Java objects.
        /// </summary>
        class RecipeCategoryAdapterViewHolder : Object
        {
            public ImageView imgCategory { get; set; }
            public TextView txtCategoryName { get; set; }
        }
    }
}
