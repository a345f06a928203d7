/*
 * Fills one product page from its catalog entry, then fetches the product's details once and lets
 * their template decide which extra controls show. The pager must set position and
 * _productItemHolder before the view is created; without a holder the controls are wired but stay
 * empty. Every change to the quantity, the by-case box or an attribute choice ends in showPrice,
 * which recomputes the unit price and the total. Attribute choices live in each attribute model's
 * SelectedIndexes, which both the price and the cart text read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using static QUARENEX.Mobiles.Models.ProductDetailsViewModel.ProductVariantModel;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// One page of the product detail pager: the product of the catalog list at position, drawn
    /// by the template its details from the server name (attributes to choose, by the case, the
    /// total for a quantity), how many are in the cart, and adding the chosen quantity to it.
    /// </summary>
    public class ProductDetailFragment : BaseFragment, ProductDetailActivity.OnCheckedChangeListener
    {
        public int position;
        /// <summary>
        /// Set by the pager before the view exists. Its Item carries the catalog entry, the cart
        /// quantity and, once fetched, the details.
        /// </summary>
        public ProductItemHolder _productItemHolder;

        ImageView imgProduct;
        TextView txtProductName, txtPrice, txtOriginalPrice, txtDescription, txtQuantity, txtTotal, txtInCart;
        LinearLayout layoutAttributes;
        CheckBox chkByCase;
        Button btnAddToCart;
        /// <summary>
        /// Starts at 1, and setQuantity keeps it at 1 or more.
        /// </summary>
        int quantity = 1;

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
                // The old price is drawn struck through.
                txtOriginalPrice.PaintFlags = PaintFlags.StrikeThruText;
                txtDescription = view.FindViewById<TextView>(Resource.Id.txtDescription);
                layoutAttributes = view.FindViewById<LinearLayout>(Resource.Id.layoutAttributes);
                chkByCase = view.FindViewById<CheckBox>(Resource.Id.chkByCase);
                chkByCase.CheckedChange += (sender, e) => showPrice();
                txtQuantity = view.FindViewById<TextView>(Resource.Id.txtQuantity);
                view.FindViewById<Button>(Resource.Id.btnMinus).Click += (sender, e) => setQuantity(quantity - 1);
                view.FindViewById<Button>(Resource.Id.btnPlus).Click += (sender, e) => setQuantity(quantity + 1);
                txtTotal = view.FindViewById<TextView>(Resource.Id.txtTotal);
                txtInCart = view.FindViewById<TextView>(Resource.Id.txtInCart);
                btnAddToCart = view.FindViewById<Button>(Resource.Id.btnAddToCart);
                btnAddToCart.Click += BtnAddToCart_Click;

                // Without a holder, the buttons are wired but no product data is drawn and no
                // details are fetched.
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

                showInCart();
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
                // Details are fetched only when the product view model says they are not loaded
                // yet, so returning to the page reuses them.
                if (!product.IsDetailsLoaded)
                {
                    var parameters = new AjaxFilterParameters();
                    // The request filters by this product's catalog id with no category, and is
                    // sent as the parameters' JSON form.
                    parameters.Add(new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Product, Value1 = product.Catalog.Id, categoryId = 0 });
                    ProductDetailsViewModel details = await StoreClient.Instance.GetProductDetailsAsync(parameters.Json);
                    if (details == null)
                    {
                        // With no details returned, the template controls are not drawn, and the
                        // page keeps only the catalog fields.
                        return;
                    }
                    product.Details = details;
                }
                showTemplate();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ProductDetailFragment.loadDetails");
            }
        }

        /// <summary>
        /// Draws what the product's template adds to the page: its attributes to choose, the
        /// by-case choice, the total for the quantity.
        /// </summary>
        void showTemplate()
        {
            ProductTemplate template = _productItemHolder.Item.Details.ProductTemplate;
            IList<ProductVariantAttributeModel> attributes = getAttributes();
            // Clearing first keeps the attribute rows from being added twice when the template is
            // drawn again.
            layoutAttributes.RemoveAllViews();
            if (template == ProductTemplate.ProductDetailsWithAttributes)
            {
                for (int i = 0; i < attributes.Count; i++)
                {
                    layoutAttributes.AddView(new TextView(ParentActivity) { Text = attributes[i].Name });
                    // Each attribute's index i is given to its adapter so OnCheckedChanged can
                    // tell which attribute a tick belongs to.
                    layoutAttributes.AddView(new ListView(ParentActivity) { Adapter = new AttributeCheckboxListAdapter(ParentActivity, attributes[i], i, this) });
                }
            }

            // A missing case quantity counts as 0, which hides the by-case box.
            int caseQty = _productItemHolder.Item.Catalog.CaseQty ?? 0;
            chkByCase.Text = $"By the case ({caseQty})";
            chkByCase.Visibility = template == ProductTemplate.ProductDetailsByCase && caseQty > 0 ? ViewStates.Visible : ViewStates.Gone;
            // The total line is shown only for the price-with-quantity template, but showPrice
            // fills it in every case.
            txtTotal.Visibility = template == ProductTemplate.ProductDetailsWithPriceQty ? ViewStates.Visible : ViewStates.Gone;
            showPrice();
        }

        IList<ProductVariantAttributeModel> getAttributes()
        {
            // Only the first variant's attributes are used. With no variants this is an empty
            // list, so the price sums add 0 and no attribute rows are drawn.
            return _productItemHolder.Item.Details.ProductVariantModels?.FirstOrDefault()?.ProductVariantAttributes ?? new List<ProductVariantAttributeModel>();
        }

        /// <summary>
        /// The price with the chosen attribute values' adjustments, for the case when by the case;
        /// a product sold by weight is priced and counted by the pound.
        /// </summary>
        void showPrice()
        {
            ProductListItemModel item = _productItemHolder.Item.Catalog;
            // Adds the adjustment of every ticked value. For example, a base of 2.00 with ticks at
            // 0.50 and 0.25 gives 2.75.
            decimal price = item.PriceValue + getAttributes().Sum(a => a.SelectedIndexes.Sum(i => a.Values[i].PriceAdjustmentValue));
            // When the by-case box is ticked the price is multiplied by the case quantity, or by 1
            // when that is missing. A case of 12 turns 2.75 into 33.00, and a quantity of 2 then
            // makes the total 66.00.
            int factor = chkByCase.Checked ? item.CaseQty ?? 1 : 1;
            price *= factor;
            // The old price is scaled by the same factor, so a struck-through price for a case
            // compares with the case price.
            txtOriginalPrice.Text = string.Format("{0:$0.00}", item.OldPriceValue * factor);
            string unit = item.IsByWeight ? " lb" : string.Empty;
            // "$0.00" is a custom format that prints a literal dollar sign and two decimals. A
            // product sold by weight reads "$2.75 / lb", and its quantity reads "2 lb".
            txtPrice.Text = string.Format("{0:$0.00}", price) + (item.IsByWeight ? " /" + unit : string.Empty);
            txtQuantity.Text = quantity + unit;
            txtTotal.Text = string.Format("Total: {0:$0.00}", price * quantity);
        }

        void setQuantity(int value)
        {
            // Values below 1 are raised to 1, so minus on a quantity of 1 keeps it at 1.
            quantity = Math.Max(value, 1);
            showPrice();
        }

        /// <summary>
        /// Called by the attribute checkbox adapters. attributePostion is the attribute's index
        /// from showTemplate, and itemPosition is the value's index within it.
        /// </summary>
        public void OnCheckedChanged(int attributePostion, int itemPosition, bool isChecked)
        {
            var attribute = getAttributes()[attributePostion];
            if (isChecked)
            {
                // The index is added on every checked callback, so a repeated one for the same
                // value would add it twice to the price.
                attribute.SelectedIndexes.Add(itemPosition);
            }
            else
            {
                attribute.SelectedIndexes.Remove(itemPosition);
            }
            showPrice();
        }

        /// <summary>
        /// This page has no sellers carousel of its own, so a touch never scrolls one.
        /// </summary>
        public bool CheckSellersScrolling(MotionEvent ev)
        {
            return false;
        }

        /// <summary>
        /// Takes this product's quantity from the cart, which has just changed, and shows it.
        /// </summary>
        public void SyncCartData()
        {
            try
            {
                // The cart can change before this page's view exists or before a holder is set;
                // nothing is drawn then.
                if (txtInCart == null || _productItemHolder == null)
                {
                    return;
                }

                ProductListItemModel item = _productItemHolder.Item.Catalog;
                int inCart = ClientShoppingCartViewModel.Instance.QuantityInCart(item.StoreProductId);
                // A zero quantity is stored as null, which showInCart reads as 0 and hides.
                item.CartQuantity = inCart > 0 ? inCart : (int?)null;
                showInCart();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ProductDetailFragment.SyncCartData");
            }
        }

        /// <summary>
        /// The quantity of this product in the cart, hidden when there is none.
        /// </summary>
        void showInCart()
        {
            int inCart = _productItemHolder.Item.Catalog.CartQuantity ?? 0;
            txtInCart.Text = $"{inCart} in cart";
            txtInCart.Visibility = inCart > 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// As on a catalog tile: guests log in first and customers without a delivery slot choose
        /// one. The chosen attribute values go as "Topping: Sesame, Raisin; Size: Large".
        /// </summary>
        private async void BtnAddToCart_Click(object sender, EventArgs e)
        {
            try
            {
                if (_productItemHolder == null)
                {
                    return;
                }

                // When the host is not MainActivity, the null-conditional calls below do nothing,
                // so a guest or missing slot simply returns.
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

                // Indexes are sorted, so the values appear in list order whatever order they were
                // ticked. Attributes with nothing chosen are left out.
                string attr = string.Join("; ", getAttributes().Where(a => a.SelectedIndexes.Count > 0)
                    .Select(a => a.Name + ": " + string.Join(", ", a.SelectedIndexes.OrderBy(i => i).Select(i => a.Values[i].Name))));
                // An empty choice is sent as null rather than an empty string. The by-case box
                // state goes with the quantity.
                string warnings = await ClientShoppingCartViewModel.Instance.AddToCart(_productItemHolder.Item.Catalog.StoreProductId, quantity, chkByCase.Checked, attr.Length > 0 ? attr : null);
                if (warnings != null)
                {
                    // Warnings returned by the cart are shown, but the cart display still updates
                    // afterwards.
                    DialogHelper.ShowNormalDialog(ParentActivity, warnings);
                }
                mainActivity?.UpdateWithCart();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ProductDetailFragment.BtnAddToCart_Click");
            }
        }
    }
}
