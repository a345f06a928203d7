using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// One page of the product detail pager: the product of the catalog list at position, its
    /// details from the server, how many are in the cart, and adding one more to the cart.
    /// </summary>
    public class ProductDetailFragment : BaseFragment
    {
        public int position;
        public ProductItemHolder _productItemHolder;

        ImageView imgProduct;
        TextView txtProductName, txtPrice, txtOriginalPrice, txtDescription, txtInCart;
        Button btnAddToCart;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_product_detail, container, false);
            initControls(view);

            return view;
        }

        void initControls(View view)
        {
            try
            {
                imgProduct = view.FindViewById<ImageView>(Resource.Id.imgProduct);
                txtProductName = view.FindViewById<TextView>(Resource.Id.txtProductName);
                txtPrice = view.FindViewById<TextView>(Resource.Id.txtPrice);
                txtOriginalPrice = view.FindViewById<TextView>(Resource.Id.txtOriginalPrice);
                txtOriginalPrice.PaintFlags = PaintFlags.StrikeThruText;
                txtDescription = view.FindViewById<TextView>(Resource.Id.txtDescription);
                txtInCart = view.FindViewById<TextView>(Resource.Id.txtInCart);
                btnAddToCart = view.FindViewById<Button>(Resource.Id.btnAddToCart);
                btnAddToCart.Click += BtnAddToCart_Click;

                if (_productItemHolder == null)
                {
                    return;
                }

                ProductListItemModel item = _productItemHolder.Item.Catalog;
                Glide.With(ParentActivity)
                    .Load(ImageHelper.GetImageUrl(item.ImageUrl))
                    .Apply(RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder))
                    .Into(imgProduct);
                txtProductName.TextFormatted = StringHelper.GetHtml(item.Name);
                txtPrice.Text = item.Price;
                txtOriginalPrice.Text = item.OldPrice;
                txtOriginalPrice.Visibility = string.IsNullOrEmpty(item.OldPrice) ? ViewStates.Gone : ViewStates.Visible;
                txtDescription.TextFormatted = StringHelper.GetHtml(item.Description);

                SyncCartData();
                loadDetails();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ProductDetailFragment.initControls");
            }
        }

        /// <summary>
        /// The details are asked for once per product and kept on its view model.
        /// </summary>
        async void loadDetails()
        {
            try
            {
                ProductViewModel product = _productItemHolder.Item;
                if (product.IsDetailsLoaded)
                {
                    return;
                }

                var parameters = new AjaxFilterParameters();
                parameters.Add(new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Product, Value1 = product.Catalog.Id, categoryId = 0 });
                ProductDetailsViewModel details = await StoreClient.Instance.GetProductDetailsAsync(parameters.Json);
                if (details != null)
                {
                    product.Details = details;
                    SyncCartData();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ProductDetailFragment.loadDetails");
            }
        }

        /// <summary>
        /// This page has no sellers carousel of its own, so a touch never scrolls one.
        /// </summary>
        public bool CheckSellersScrolling(MotionEvent ev)
        {
            return false;
        }

        /// <summary>
        /// Shows the quantity of this product in the cart, hidden when there is none.
        /// </summary>
        public void SyncCartData()
        {
            try
            {
                if (txtInCart == null || _productItemHolder == null)
                {
                    return;
                }

                var cart = ClientShoppingCartViewModel.Instance;
                var cartItem = cart.ItemInCart(_productItemHolder.Item.Catalog.StoreProductId, false);
                int quantity = cartItem?.quantity ?? 0;
                txtInCart.Text = $"{quantity} in cart";
                txtInCart.Visibility = quantity > 0 ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ProductDetailFragment.SyncCartData");
            }
        }

        /// <summary>
        /// As on a catalog tile: guests log in first and customers without a delivery slot choose
        /// one.
        /// </summary>
        private async void BtnAddToCart_Click(object sender, EventArgs e)
        {
            try
            {
                if (_productItemHolder == null)
                {
                    return;
                }

                MainActivity mainActivity = ParentActivity as MainActivity;
                if (!WorkContext.Instance.IsAuthenticated)
                {
                    mainActivity?.OpenLogin();
                    return;
                }
                if (!ProductCatalogViewModel.Instance.Catalog.DeliveryOnSet)
                {
                    mainActivity?.OpenDeliverOn();
                    return;
                }

                await StoreClient.Instance.AddStoreProductToCartAsync(_productItemHolder.Item.Catalog.StoreProductId, 1, false, null);
                await ClientShoppingCartViewModel.Instance.UpdateData();
                SyncCartData();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ProductDetailFragment.BtnAddToCart_Click");
            }
        }
    }
}
