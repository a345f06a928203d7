/*
 * Feeds a list view with at most four search results, each showing a square product thumbnail and
 * an HTML-formatted name. Rows are recycled through a view holder stored in the row's Tag. Images
 * load with Glide from the 300-size URL, using the theme placeholder and skipping the memory
 * cache. An error while binding a row is shown in an error dialog, and the row is returned as it
 * stands.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /**
     * Adapter for search result
     **/
    public class SearchResultAdapter : BaseAdapter<ProductItemHolder>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        ObservableCollection<ProductItemHolder> _productHolders;

        public SearchResultAdapter(Context context, int layoutResourceId, ObservableCollection<ProductItemHolder> productHolders)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            // Copies only the first four holders into a new collection, so later changes to the
            // caller's collection are not reflected here. Fewer than four holders are taken as
            // they are.
            _productHolders = new ObservableCollection<ProductItemHolder>(productHolders.Take(4));
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                SearchResultAdapterViewHolder viewHolder;

                // A new row inflates the layout once and caches its two views in the holder. A
                // recycled row reuses that holder instead of calling FindViewById again.
                if (convertView == null)
                {
                    viewHolder = new SearchResultAdapterViewHolder();
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    viewHolder.imgProduct = convertView.FindViewById<ImageView>(Resource.Id.imgProduct);
                    viewHolder.txtTitle = convertView.FindViewById<TextView>(Resource.Id.txtTitle);
                    convertView.Tag = viewHolder;
                }
                else
                {
                    viewHolder = convertView.Tag as SearchResultAdapterViewHolder;
                }

                ProductItemHolder holder = this[position];
                ProductListItemModel itemModel = holder.Item.Catalog;
                // Converts the catalog URL to its 300-size variant before ImageHelper builds the
                // final URL for Glide.
                string curImageUrl = TextHelper.Get300SizeImage(itemModel.ImageUrl);
                // Application.Context ties the Glide request to the app rather than to this
                // activity's lifecycle. SkipMemoryCache(true) bypasses Glide's in-memory cache for
                // every row.
                Com.Bumptech.Glide.Glide.With(Application.Context).Load(ImageHelper.GetImageUrl(curImageUrl))
                    .Apply(Com.Bumptech.Glide.Request.RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder).Transform(new Custom.SquareTransform(_context)).SkipMemoryCache(true))
                .Into(viewHolder.imgProduct);

                viewHolder.txtTitle.TextFormatted = StringHelper.GetHtml(itemModel.Name);
                viewHolder.position = position;
            }
            catch (Exception ex)
            {
                // This cast requires the adapter's context to be an Activity.
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "TimeSlotAdapter.GetView");
            }
            return convertView;
        }

        public override int Count => _productHolders == null ? 0 : _productHolders.Count;

        public override ProductItemHolder this[int position] => _productHolders[position];

        void OpenProductDetail(int position)
        {
        }
    }

    class SearchResultAdapterViewHolder : Java.Lang.Object
    {
        public ImageView imgProduct { get; set; }
        public TextView txtTitle { get; set; }

        public int position { get; set; }
    }

}
