/*
 * Binds product holders to a grid of tiles and pads the count so the last row is full, hiding the
 * padding cells. Each tile shows the image, the name, the price (with a per-pound suffix for
 * weighed items) and the quantity already in the cart. Its button reads either Select or Add to
 * Cart. Taps on the image and the button call back with the position stored in the tile's holder.
 * Adding to the cart checks login, then the delivery slot, then options, and only then calls the
 * shopping-cart view model and asks MainActivity to refresh the cart display.
 */
using System;
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Fragments;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services.Contexts;
using Object = Java.Lang.Object;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Grid adapter for product tiles. Like CategoryAdapter, Count is padded with blank cells so
    /// the last row fills to a multiple of mode.
    /// </summary>
    public class ProductAdapter : BaseAdapter<ProductItemHolder>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        ObservableCollection<ProductItemHolder> _productHolders;
        /// <summary>
        /// Every tile's handlers call it for detail, login and delivery-slot requests, so it must
        /// not be null.
        /// </summary>
        ProductItemListener _listener;
        /// <summary>
        /// Columns per row, read only by Count; it must be positive because Count divides by it.
        /// </summary>
        int _mode;

        public ProductAdapter(Context context, int layoutResourceId, ObservableCollection<ProductItemHolder> productHolders, ProductItemListener listener, int mode = 2)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _productHolders = productHolders;
            _listener = listener;
            _mode = mode;
        }

        /// <summary>
        /// Swaps the backing list without notifying; the caller calls NotifyDataSetChanged.
        /// </summary>
        public void SetProducts(ObservableCollection<ProductItemHolder> productHolders)
        {
            _productHolders = productHolders;
        }

        private int productCount => _productHolders == null ? 0 : _productHolders.Count;

        /// <summary>
        /// Rounds up to a multiple of _mode. Example: 5 products with mode 2 give (5+1)/2*2 = 6
        /// cells, one of them filler; 6 products with mode 3 give exactly 6.
        /// </summary>
        public override int Count => productCount == 0 ? 0 : (productCount + _mode - 1) / _mode * _mode;

        /// <summary>
        /// Indexes real products only; GetView returns for filler positions before reaching this.
        /// </summary>
        public override ProductItemHolder this[int position] => _productHolders[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // A row of another adapter (the list's previous one) is not reused.
                ProductAdapterViewHolder holder = convertView?.Tag as ProductAdapterViewHolder;
                if (holder == null)
                {
                    holder = new ProductAdapterViewHolder();
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    holder.imgProduct = convertView.FindViewById<ImageView>(Resource.Id.imgProduct);
                    holder.txtProductName = convertView.FindViewById<TextView>(Resource.Id.txtProductName);
                    holder.txtPrice = convertView.FindViewById<TextView>(Resource.Id.txtPrice);
                    holder.txtInCart = convertView.FindViewById<TextView>(Resource.Id.txtInCart);
                    holder.btnAddToCart = convertView.FindViewById<Button>(Resource.Id.btnAddToCart);

                    // The handlers read holder.position when tapped, so a recycled tile acts on
                    // the product it shows now.
                    holder.imgProduct.Click += (sender, e) => _listener.OnShowDetail(holder.position);
                    holder.btnAddToCart.Click += (sender, e) => addToCart(holder.position);
                    convertView.Tag = holder;
                }

                holder.position = position;

                // Filler cells keep their space but show nothing.
                if (position >= productCount)
                {
                    convertView.Visibility = ViewStates.Invisible;
                    return convertView;
                }
                // Restored because a recycled filler cell can come back holding a real product.
                convertView.Visibility = ViewStates.Visible;

                ProductListItemModel item = this[position].Item.Catalog;

                Glide.With(_context)
                    .Load(ImageHelper.GetImageUrl(TextHelper.Get300SizeImage(item.ImageUrl)))
                    .Apply(RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder))
                    .Into(holder.imgProduct);

                holder.txtProductName.TextFormatted = StringHelper.GetHtml(item.Name);
                // Example: a weighed item priced "$3.99" shows "$3.99 / lb".
                holder.txtPrice.Text = item.IsByWeight ? item.Price + " / lb" : item.Price;
                holder.txtInCart.Text = $"{item.CartQuantity} in cart";
                // Gone when the quantity is zero, so the label takes no space.
                holder.txtInCart.Visibility = item.CartQuantity > 0 ? ViewStates.Visible : ViewStates.Gone;

                // A product with options is added from its page, where they are chosen.
                item.ShowSelect = item.HasProductOptions;
                // The flags are written onto the shared item model, not only onto the view.
                item.ShowAddToCart = !item.ShowSelect;
                holder.btnAddToCart.Text = item.ShowSelect ? "Select" : "Add to Cart";
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "ProductAdapter.GetView");
            }

            return convertView;
        }

        /// <summary>
        /// Guests are sent to log in and customers without a delivery slot to choose one; a
        /// product with options opens its detail, where the options are picked.
        /// </summary>
        private async void addToCart(int position)
        {
            // async void cannot be awaited by the click handler, so every failure, including one
            // after the await, has to be caught here.
            try
            {
                // position comes from the tile's holder at tap time.
                ProductListItemModel item = this[position].Item.Catalog;

                // The checks run in order, and the first that applies sends the user elsewhere and
                // stops the add.
                if (!WorkContext.Instance.IsAuthenticated)
                {
                    _listener.OnOpenLogin();
                    return;
                }
                if (!ProductCatalogViewModel.Instance.Catalog.DeliveryOnSet)
                {
                    _listener.OnOpenDeliveryOn();
                    return;
                }
                if (item.HasProductOptions)
                {
                    _listener.OnShowDetail(position);
                    return;
                }

                // Adds one unit. A non-null result is warning text shown in a dialog, and the cart
                // display is refreshed either way.
                string warnings = await ClientShoppingCartViewModel.Instance.AddToCart(item.StoreProductId, 1, false, null);
                if (warnings != null)
                {
                    DialogHelper.ShowNormalDialog(_context, warnings);
                }
                ((MainActivity)_context).UpdateWithCart();
            }
            catch (Exception ex)
            {
                // The context must be an Activity for this cast.
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "ProductAdapter.addToCart");
            }
        }

        /// <summary>
        /// Nested and private, so only rows built by this adapter carry it in their Tag, and rows
        /// from other adapters are never reused.
        /// </summary>
        class ProductAdapterViewHolder : Object
        {
            public ImageView imgProduct { get; set; }
            public TextView txtProductName { get; set; }
            public TextView txtPrice { get; set; }
            public TextView txtInCart { get; set; }
            public Button btnAddToCart { get; set; }
            /// <summary>
            /// Written on each bind and read by the click handlers, so a recycled tile acts on its
            /// current product.
            /// </summary>
            public int position { get; set; }
        }
    }
}
