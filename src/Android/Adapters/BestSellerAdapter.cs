/*
 * Binds a shared list of product holders to carousel tiles in a RecyclerView, where each tile
 * shows the catalog item's image, HTML-formatted name and price. A tap on a tile comes back
 * through the adapter's OnClick with the tile's adapter position. The adapter keeps only a
 * reference to the holder collection, so the next bind sees whatever SetHolders last set and the
 * caller last notified. OnClick records the tap with the analytics helper and hands the whole
 * collection plus the index to MainActivity, so the context must be that activity.
 */
using System;
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /**
     * Adapter for the best-seller carousel, with product tile rows
     **/
    public class BestSellerAdapter : RecyclerView.Adapter
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        /// <summary>
        /// Held by reference, not copied, so changes to the caller's collection appear here once
        /// the caller notifies.
        /// </summary>
        ObservableCollection<ProductItemHolder> _holders;

        public BestSellerAdapter(Context context, int layoutResourceId, ObservableCollection<ProductItemHolder> holders)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _holders = holders;
        }

        /// <summary>
        /// Swaps the backing list without notifying; the caller calls NotifyDataSetChanged.
        /// </summary>
        public void SetHolders(ObservableCollection<ProductItemHolder> holders)
        {
            _holders = holders;
        }

        /// <summary>
        /// A null collection yields zero tiles instead of throwing, so SetHolders(null) leaves an
        /// empty carousel.
        /// </summary>
        public override int ItemCount => _holders == null ? 0 : _holders.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView adds the view itself; the parent is
            // passed only so the layout's params resolve.
            View itemView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
            // The holder gets OnClick as its tap callback, so it needs no reference to the
            // adapter.
            return new BestSellerAdapterViewHolder(itemView, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                var viewHolder = holder as BestSellerAdapterViewHolder;
                // A stale position or a missing Item or Catalog throws here, and the catch turns
                // it into an error dialog.
                ProductListItemModel item = _holders[position].Item.Catalog;

                // Glide shows the theme's placeholder while the URL built by ImageHelper loads.
                Glide.With(_context)
                    .Load(ImageHelper.GetImageUrl(item.ImageUrl))
                    .Apply(RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder))
                    .Into(viewHolder.imgProduct);
                viewHolder.txtProductName.TextFormatted = StringHelper.GetHtml(item.Name);
                viewHolder.txtPrice.Text = item.Price;
            }
            catch (Exception ex)
            {
                // The cast to Activity means the context must be an Activity for the error path to
                // work.
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "BestSellerAdapter.OnBindViewHolder");
            }
        }

        void OnClick(int position)
        {
            // Drops NO_POSITION (-1), which AdapterPosition reports for a tile whose item is being
            // removed, and indexes past a list that has shrunk.
            if (_holders != null && position >= 0 && position < _holders.Count)
            {
                AnalyticsHelper.Instance.TrackProductCarouselClick(_holders[position].Item.Catalog.Name);
                ((MainActivity)_context).OpenProductDetail(_holders, position);
            }
        }
    }

    class BestSellerAdapterViewHolder : RecyclerView.ViewHolder
    {
        public ImageView imgProduct { get; set; }
        public TextView txtProductName { get; set; }
        public TextView txtPrice { get; set; }

        public BestSellerAdapterViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            imgProduct = itemView.FindViewById<ImageView>(Resource.Id.imgProduct);
            txtProductName = itemView.FindViewById<TextView>(Resource.Id.txtProductName);
            txtPrice = itemView.FindViewById<TextView>(Resource.Id.txtPrice);
            // A carousel tile opens its product's page, where it is added to the cart.
            itemView.FindViewById<Button>(Resource.Id.btnAddToCart).Visibility = ViewStates.Gone;
            itemView.Click += delegate
            {
                // AdapterPosition is read at tap time, not at bind time, so a recycled tile
                // reports the item it shows now.
                listener.Invoke(AdapterPosition);
            };
        }
    }
}
