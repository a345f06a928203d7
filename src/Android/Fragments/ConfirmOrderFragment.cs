/*
 * Runs the order-confirmation step of checkout: it reads the shared CheckoutViewModel singleton,
 * shows the billing, shipping or pickup, item, totals, tip and instruction data from its
 * CheckoutConfirmModel, and submits the order. OnCreateView inflates the layout, initControls
 * looks up and wires the views, and syncData then binds the data; syncTips and generateCheckBoxes
 * are async void calls that fill their sections after their awaits finish. The instruction fields
 * write back into the view model as the user types, so syncData can restore the text the next time
 * the screen is built. The place-order button stays disabled until a spinner entry other than the
 * placeholder is chosen. confirmOrder collects the checkbox, spinner and tip choices, calls the
 * view model and, on success, resets cart, delivery and catalog state and opens
 * OrderPlacedActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using static QUARENEX.Mobiles.Models.DTO.ShoppingCartModel;
using QUARENEX.Mobiles.Services;
using QUARENEX.Mobiles.Services.Contexts;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// LoadingOverlay, SclContent, BtnMoveTop, ParentActivity, InitClearFocus, ShowLoadingOverlay
    /// and HideLoadingOverlay are not declared here and are used as members inherited from
    /// BaseFragment.
    /// </summary>
    public class ConfirmOrderFragment : BaseFragment
    {
        LinearLayout contentLayout = null;

        /// <summary>
        /// Holds one CheckBox per order instruction, added in OrderInstructionList order;
        /// confirmOrder pairs each child index with the instruction at the same index.
        /// </summary>
        LinearLayout checkboxLayout = null;
        /// <summary>
        /// Its text is read only in confirmOrder and passed to the view model as the name argument.
        /// </summary>
        EditText etName = null;

        /// <summary>
        /// Billing block, filled from OrderReviewData.BillingAddress; the card line comes from
        /// PaymentMethod rather than from the address.
        /// </summary>
        TextView txtBillingName = null;
        TextView txtBillingStreet = null;
        TextView txtBillingCityInProvince = null;
        TextView txtBillingEmail = null;
        TextView txtBillingPhone = null;
        TextView txtBillingCard = null;

        /// <summary>
        /// Shared by delivery and pickup: for pickup the header text changes, the address comes
        /// from PickupAddress, and the name and email lines are hidden.
        /// </summary>
        TextView txtShippingInformation = null;
        TextView txtShippingName = null;
        TextView txtShippingStreet = null;
        TextView txtShippingCityInProvince = null;
        TextView txtShippingEmail = null;
        TextView txtShippingPhone = null;

        /// <summary>
        /// The date and its label; the label reads "Deliver On" or "Pick Up On", and both are
        /// hidden for shipping methods outside the set that syncData treats as dated.
        /// </summary>
        TextView txtDeliverOn = null;
        TextView txtDeliverOnDesc = null;

        /// <summary>
        /// The label above the delivery-instructions field; its text follows the delivery type, and
        /// it is hidden when only pickup is allowed.
        /// </summary>
        TextView txtDeliveryInstructionsDesc = null;
        TextView txtShippingMethodDesc = null;
        TextView txtShippingMethod = null;

        /// <summary>
        /// A WebView rather than a TextView, because the cancellation policy message is loaded as
        /// HTML markup.
        /// </summary>
        WebView txtCancellationPolicy = null;

        /// <summary>
        /// Order-summary values; each receives a preformatted string from OrderTotalsModel and is
        /// not computed here.
        /// </summary>
        TextView txtSubTotalValue = null;
        TextView txtShippingValue = null;
        TextView txtTaxValue = null;
        TextView txtServiceFeeValue = null;
        TextView txtEstimatedTotalValue = null;
        TextView txtServiceFeeDesc = null;
        /// <summary>
        /// Hidden at start and shown only when removing the discount coupon fails; order placement
        /// errors appear in dialogs instead.
        /// </summary>
        TextView txtPlaceOrderError = null;
        TextView txtDiscountValue = null;
        /// <summary>
        /// Each instruction field pushes its text into the matching property of _checkoutViewModel
        /// on every change.
        /// </summary>
        EditText etSpecialInstructions = null;
        EditText etCashierInstructions = null;
        EditText etDeliveryInstructions = null;
        TextView txtDeliveryInstructionsCountDesc = null;

        /// <summary>
        /// The spinner lists OutOfStockProductOptions with a "Select option" placeholder at
        /// position 0, and its selection gates the place-order button.
        /// </summary>
        TextView txtProductsOption = null;

        Spinner spnOption = null;
        Button btnPlaceOrder = null;
        Button btnRemoveDiscount = null;

        TextView txtNote = null;
        TextView txtYouSaveValue = null;
        LinearLayout confirmProductsLayout = null;

        /// <summary>
        /// Shown only when one of the three discount strings is non-empty, and hidden at once after
        /// a coupon is removed.
        /// </summary>
        RelativeLayout discountLayout = null;
        RelativeLayout youSaveLayout = null;

        /// <summary>
        /// Tip sections: each RecyclerView shows a horizontal row of TipAdapter items and is hidden
        /// when the matching Display flag is off or no tips model is returned.
        /// </summary>
        TextView txtShopperTipDescription = null;
        TextView txtDriverTipDescription = null;
        LinearLayout shopperTipsLayout = null;
        RecyclerView recShopperTips;
        RecyclerView.LayoutManager lmShopperTips;
        LinearLayout driverTipsLayout = null;
        RecyclerView recDriverTips;
        RecyclerView.LayoutManager lmDriverTips;

        /// <summary>
        /// Split-payment rows; visibility is decided by the numeric StoreAccountTotalValue and
        /// CardTotalValue, while the text shown is the formatted StoreAccountTotal and CardTotal.
        /// </summary>
        LinearLayout storeAccountLayout = null;
        RelativeLayout storeAccountTotalLayout = null;
        RelativeLayout cardTotalLayout = null;
        TextView txtStoreAccountTotal = null;
        TextView txtCardTotal = null;


        /// <summary>
        /// Set in syncData to CheckoutViewModel.Instance; the TextChanged handlers wired in
        /// initControls write into it, so no text may change before syncData has assigned it.
        /// </summary>
        CheckoutViewModel _checkoutViewModel;
        /// <summary>
        /// Set only once the awaited GetTipsModel call in syncTips finishes, so it is null before
        /// then; the tip click handlers and confirmOrder read it.
        /// </summary>
        TipsModel _tipsModel;

        /// <summary>
        /// The three service-fee labels, indexed by OrderTotalsModel.SubscriptionMode in syncData,
        /// which makes the valid modes 0, 1 and 2.
        /// </summary>
        string[] ServiceFeeText;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// initControls must run before syncData, because syncData writes into the view fields that
        /// initControls looks up.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // attachToRoot is false because the fragment returns the view and the fragment manager
            // attaches it to the container.
            View view = inflater.Inflate(Resource.Layout.FragmentContentConfirmOrder, container, false);

            initControls(view);
            syncData();

            return view;
        }

        /// <summary>
        /// Inits the controls.
        /// </summary>
        /// <param name="view">View.</param>
        void initControls(View view)
        {
            // Any exception here, such as a missing view ID, is shown in one error dialog; the
            // fields after the failing lookup keep their null values.
            try
            {
                LoadingOverlay = view.FindViewById(Resource.Id.LoadingOverlay);

                // The scroll view and move-to-top button are inherited fields, and their handlers
                // come from the base class.
                SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.ConfirmOrderSclContent);
                SclContent.ScrollEventHandler += SclContent_ScrollChange;

                InitClearFocus();

                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.ConfirmOrderBtnMoveTop);
                BtnMoveTop.Click += BtnMoveTop_Click;

                contentLayout = view.FindViewById<LinearLayout>(Resource.Id.ConfirmOrderContentLayout);

                checkboxLayout = view.FindViewById<LinearLayout>(Resource.Id.checkboxLayout);

                etName = view.FindViewById<EditText>(Resource.Id.ConfirmOrderNameText);
                txtBillingName = view.FindViewById<TextView>(Resource.Id.ConfirmOrderBillingName);
                txtBillingStreet = view.FindViewById<TextView>(Resource.Id.ConfirmOrderBillingStreet);
                txtBillingCityInProvince = view.FindViewById<TextView>(Resource.Id.ConfirmOrderBillingCityInProvince);
                txtBillingEmail = view.FindViewById<TextView>(Resource.Id.ConfirmOrderBillingEmail);
                txtBillingPhone = view.FindViewById<TextView>(Resource.Id.ConfirmOrderBillingPhone);
                txtBillingCard = view.FindViewById<TextView>(Resource.Id.ConfirmOrderBillingCard);

                txtShippingInformation = view.FindViewById<TextView>(Resource.Id.ConfirmOrderShippingInformation);
                txtShippingName = view.FindViewById<TextView>(Resource.Id.ConfirmOrderShippingName);
                txtShippingStreet = view.FindViewById<TextView>(Resource.Id.ConfirmOrderShippingStreet);
                txtShippingCityInProvince = view.FindViewById<TextView>(Resource.Id.ConfirmOrderShippingCityInProvince);
                txtShippingEmail = view.FindViewById<TextView>(Resource.Id.ConfirmOrderShippingEmail);
                txtShippingPhone = view.FindViewById<TextView>(Resource.Id.ConfirmOrderShippingPhone);

                txtDeliverOnDesc = view.FindViewById<TextView>(Resource.Id.ConfirmOrderDeliverOnDesc);
                txtDeliverOn = view.FindViewById<TextView>(Resource.Id.ConfirmOrderDeliverOn);

                txtShippingMethodDesc = view.FindViewById<TextView>(Resource.Id.ConfirmOrderShippingMethodDesc);
                txtShippingMethod = view.FindViewById<TextView>(Resource.Id.ConfirmOrderShippingMethod);

                confirmProductsLayout = view.FindViewById<LinearLayout>(Resource.Id.ConfirmOrderConfirmProductsLayout);

                txtSubTotalValue = view.FindViewById<TextView>(Resource.Id.ConfirmOrderSubTotalValue);
                txtDiscountValue = view.FindViewById<TextView>(Resource.Id.ConfirmOrderDiscountValue);
                discountLayout = view.FindViewById<RelativeLayout>(Resource.Id.ConfirmOrderDiscountLayout);
                youSaveLayout = view.FindViewById<RelativeLayout>(Resource.Id.ConfirmOrderYouSaveLayout);
                txtYouSaveValue = view.FindViewById<TextView>(Resource.Id.ConfirmOrderYouSaveValue);
                txtShippingValue = view.FindViewById<TextView>(Resource.Id.ConfirmOrderShippingValue);
                txtTaxValue = view.FindViewById<TextView>(Resource.Id.ConfirmOrderTaxValue);
                txtServiceFeeValue = view.FindViewById<TextView>(Resource.Id.ConfirmOrderServiceFeeValue);
                txtEstimatedTotalValue = view.FindViewById<TextView>(Resource.Id.ConfirmOrderEstimatedTotalValue);
                txtServiceFeeDesc = view.FindViewById<TextView>(Resource.Id.ConfirmOrderServiceFeeDesc);

                txtCancellationPolicy = view.FindViewById<WebView>(Resource.Id.ConfirmOrderCancellationPolicy);
                txtDeliveryInstructionsDesc = view.FindViewById<TextView>(Resource.Id.ConfirmOrderDeliveryInstructionsDesc);

                btnRemoveDiscount = view.FindViewById<Button>(Resource.Id.confirmOrderBtnRemoveDiscount);
                // Removing the coupon goes straight to the cart view model, without any
                // confirmation step.
                btnRemoveDiscount.Click += (sender, e) =>
                {
                    removeDiscountCoupon();
                };

                // Each element is an assignment expression, so the array receives the three
                // resource strings and txtServiceFeeDesc is left with the third one until syncData
                // sets its text again.
                ServiceFeeText = new string[]
                {
                    txtServiceFeeDesc.Text = view.Resources.GetString(Resource.String.account_fast_delivery_fee_title),
                    txtServiceFeeDesc.Text = view.Resources.GetString(Resource.String.account_fast_delivery_subscription_title),
                    txtServiceFeeDesc.Text = view.Resources.GetString(Resource.String.account_delivery_subscription_or_fee_title)
                };

                etSpecialInstructions = view.FindViewById<EditText>(Resource.Id.ConfirmOrderSpecialInstructions);
                // Typing writes each change into the shared view model; the assignment from
                // syncData also fires this handler with the saved value.
                etSpecialInstructions.TextChanged += (a,b) => {

                    _checkoutViewModel.SpecialInstructions = etSpecialInstructions.Text;
                };

                etCashierInstructions = view.FindViewById<EditText>(Resource.Id.ConfirmOrderCashierInstructions);
                etCashierInstructions.TextChanged += (a,b) => {
                  
                    _checkoutViewModel.CashierInstructions = etCashierInstructions.Text;
                };

                etDeliveryInstructions = view.FindViewById<EditText>(Resource.Id.ConfirmOrderDeliveryInstructions);
                // The filters turn input to capitals and cap it at 34 characters, the same limit
                // used for the remaining-characters counter.
                etDeliveryInstructions.SetFilters(new IInputFilter[] { new InputFilterAllCaps(), new InputFilterLengthFilter(34) });

                txtDeliveryInstructionsCountDesc = view.FindViewById<TextView>(Resource.Id.ConfirmOrderDeliveryInstructionsCountDesc);
                // Starts the counter at the full limit of 34, before any text exists.
                txtDeliveryInstructionsCountDesc.Text = string.Format(view.Resources.GetString(Resource.String.delivery_instructions_count_format_message), 34);

                etDeliveryInstructions.TextChanged += (a,b) =>
                {
                    var str = etDeliveryInstructions.Text;
                    if (str.Length > 35)
                    {
                        etDeliveryInstructions.Text = "";
                        str.Substring(0, 34);
                        etDeliveryInstructions.Text = str;
                    }

                    // Worked example: "RING BELL" is 9 characters, so 34 − 9 = 25 is shown as
                    // remaining; a full 34-character entry shows 0.
                    var remainChars = 34 - str.Length;
                    txtDeliveryInstructionsCountDesc.Text = string.Format(view.Resources.GetString(Resource.String.delivery_instructions_count_format_message), remainChars);

                    // Stores the field's current text, after any reassignment above, in the view
                    // model so it is submitted and restored.
                    _checkoutViewModel.DeliveryInstructions = etDeliveryInstructions.Text;
                };

                txtProductsOption = view.FindViewById<TextView>(Resource.Id.ConfirmOrderTxtProductsOption);
                spnOption = view.FindViewById<Spinner>(Resource.Id.ConfirmOrderSpnOption);
                spnOption.ItemSelected += SpnOption_ItemSelected;
                txtPlaceOrderError = view.FindViewById<TextView>(Resource.Id.ConfirmOrderTxtPlaceOrderError);
                // Starts hidden so the error text takes no space until a coupon removal fails.
                txtPlaceOrderError.Visibility = ViewStates.Gone;
                btnPlaceOrder = view.FindViewById<Button>(Resource.Id.ConfirmOrderBtnPlaceOrder);
                btnPlaceOrder.Click += (a,b) =>
                {
                    confirmOrder();
                };

                // The button starts disabled and gray; SpnOption_ItemSelected enables it only
                // after an entry other than the placeholder is chosen.
                txtProductsOption.Visibility = ViewStates.Visible;
                spnOption.Visibility = ViewStates.Visible;
                btnPlaceOrder.Enabled = false;
                btnPlaceOrder.SetBackgroundResource(Resource.Drawable.bg_light_gray);

                txtNote = view.FindViewById<TextView>(Resource.Id.ConfirmOrderTxtNote);

                // Tips
                txtShopperTipDescription = view.FindViewById<TextView>(Resource.Id.ConfirmOrdertxtShopperTipDescription);
                txtDriverTipDescription = view.FindViewById<TextView>(Resource.Id.ConfirmOrderTxtDriverTipDescription);
                txtShopperTipDescription.SetTextColor(Color.ParseColor("#39B54A"));
                txtDriverTipDescription.SetTextColor(Color.ParseColor("#39B54A"));

                shopperTipsLayout = view.FindViewById<LinearLayout>(Resource.Id.ConfirmOrderShopperTipsLayout);
                recShopperTips = view.FindViewById<RecyclerView>(Resource.Id.ConfirmOrderRecShopperTips);
                // Each list gets its own LinearLayoutManager, since a RecyclerView LayoutManager
                // can be attached to only one RecyclerView at a time.
                lmShopperTips = new LinearLayoutManager(ParentActivity, LinearLayoutManager.Horizontal, false);
                recShopperTips.SetLayoutManager(lmShopperTips);
                // HasFixedSize tells the RecyclerView that content changes do not resize the list
                // view itself, which lets it skip a full layout pass.
                recShopperTips.HasFixedSize = true;

                driverTipsLayout = view.FindViewById<LinearLayout>(Resource.Id.ConfirmOrderDriverTipsLayout);
                recDriverTips = view.FindViewById<RecyclerView>(Resource.Id.ConfirmOrderRecDriverTips);
                lmDriverTips = new LinearLayoutManager(ParentActivity, LinearLayoutManager.Horizontal, false);
                recDriverTips.SetLayoutManager(lmDriverTips);
                recDriverTips.HasFixedSize = true;

                // Store Account
                storeAccountLayout = view.FindViewById<LinearLayout>(Resource.Id.ConfirmOrderStoreAccountLayout);
                storeAccountTotalLayout = view.FindViewById<RelativeLayout>(Resource.Id.ConfirmOrderStoreAccountTotalLayout);
                cardTotalLayout = view.FindViewById<RelativeLayout>(Resource.Id.ConfirmOrderCardTotalLayout);

                txtStoreAccountTotal = view.FindViewById<TextView>(Resource.Id.ConfirmOrderStoreAccountTotalValue);
                txtCardTotal = view.FindViewById<TextView>(Resource.Id.ConfirmOrderCardTotalValue);
            }
            catch (Exception e)
            {
                // The name passed in labels where the failure came from in the error dialog.
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, e, "ConfirmOrderFragment.initControls");
            }
        }


        /// <summary>
        /// On success, the discount row is hidden locally without reloading the totals. On failure,
        /// the error text is set and shown.
        /// </summary>
        private async void removeDiscountCoupon()
        {
            // The overlay covers the screen only during the network call and is hidden before
            // either result is handled.
            ShowLoadingOverlay();

            // Only the returned bool is used; the totals shown elsewhere on the screen are not
            // rebuilt.
            bool result = await ClientShoppingCartViewModel.Instance.RemoveDiscountCoupon();

            HideLoadingOverlay();
            if (result)
            {
                discountLayout.Visibility = ViewStates.Gone;
                txtDiscountValue.Text = "";
            }
            else
            {
                txtPlaceOrderError.Text = "you can't remove the discount coupon now. please try again later";
                txtPlaceOrderError.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Position 0 is the "Select option" placeholder that showProductOptions inserts, so the
        /// button is enabled only for a real product option.
        /// </summary>
        private void SpnOption_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if(e.Position == 0)
            {
                btnPlaceOrder.Enabled = false;
                btnPlaceOrder.SetBackgroundResource(Resource.Drawable.bg_light_gray);
            }
            else
            {
                btnPlaceOrder.Enabled = true;
                // The enabled button takes the theme's colorPrimary so it matches the app theme,
                // while the disabled one uses the gray drawable.
                var themeColor = GraphicsHelper.GetThemeColor(ParentActivity, Resource.Attribute.colorPrimary);
                btnPlaceOrder.SetBackgroundColor(themeColor);
            }
        }

        /// <summary>
        /// Groups cart items by ProductCategory into lists that keep cart order. Example: cart [A
        /// in Dairy, B with null category, C in Dairy] gives Dairy → [A, C] and Other → [B]. For C,
        /// j is 1, so its AttributeInfo comes from Sections["Dairy"][1].productName if that list
        /// has at least two entries, and from C's own AttributeInfo otherwise.
        /// </summary>
        Dictionary<string, List<OrderDetailsModel.OrderItems>> getSortedItemSections(IList<ShoppingCartItemModel> scItems)
        {
            Dictionary<string, List<OrderDetailsModel.OrderItems>> sections = new Dictionary<string, List<OrderDetailsModel.OrderItems>>();
            foreach (var item in scItems)
            {
                // A null category is filed under "Other", but ProductCategories on the built item
                // keeps the raw, possibly null, value.
                var category = item.ProductCategory ?? "Other";

                if (!sections.ContainsKey(category))
                {
                    sections.Add(category, new List<OrderDetailsModel.OrderItems>());
                }

                // The section list is looked up by the same "Other" fallback key as the cart's
                // sections.
                var subList = ClientShoppingCartViewModel.Instance.Sections[category];
                // j counts this category's items so far, so it points at the item's own entry in
                // the category's section list.
                var j = sections[category].Count;

                // Copies the cart item's fields into an order-details item so updateGrid can share
                // one row layout with the order-details view.
                OrderDetailsModel.OrderItems orderItem = new OrderDetailsModel.OrderItems
                {
                    Quantity = item.Quantity,
                    ProductName = item.ProductName,
                    SubTotal = item.SubTotal,
                    OldPrice = item.OldPrice,
                    UnitPrice = item.UnitPrice,
                    LimitPerOrder = item.LimitPerOrder,
                    AttributeInfo = subList.Count > j? subList[j].productName : item.AttributeInfo,
                    Sku = item.Sku,
                    ProductCategories = item.ProductCategory,
                    CustomerNote = item.CustomerNote,
                    IsSpecial = item.IsSpecial,
                    SpecialPrice = item.SpecialPrice
                };

                // Adding after reading Count means the next item in this category gets j one
                // higher.
                sections[category].Add(orderItem);
            }

            return sections;
        }

        /// <summary>
        /// Loads the checkout data and displays it.
        /// </summary>
        void syncData()
        {

            // Each inner block wraps its exception with a prefix naming the section and rethrows,
            // so the outer catch shows one dialog that says which part failed, and nothing after
            // it is bound.
            try
            {
                // Assigned before anything else, because syncTips reads it and setting the
                // EditTexts below fires handlers that write into it.
                _checkoutViewModel = CheckoutViewModel.Instance;
                
                // syncTips is async void and is not awaited, so binding goes on at once and the
                // tip sections fill in when GetTipsModel completes.
                syncTips();
                
                // Restores previously typed instructions from the shared view model; each
                // assignment fires the field's TextChanged handler, which writes the same value
                // back.
                etSpecialInstructions.Text = _checkoutViewModel.SpecialInstructions;

                etDeliveryInstructions.Text = _checkoutViewModel.DeliveryInstructions;

                etCashierInstructions.Text = _checkoutViewModel.CashierInstructions;

                var checkoutConfirmModel = _checkoutViewModel.CheckoutConfirmModel;


                // If the model, cart or review data is missing, none of the sections below is
                // bound, the spinner gets no adapter and the place-order button stays disabled.
                if (checkoutConfirmModel != null && checkoutConfirmModel.ShoppingCartModel != null && checkoutConfirmModel.ShoppingCartModel.OrderReviewData != null)
                {
                    var book = checkoutConfirmModel.ShoppingCartModel.OrderReviewData;
                    try
                    {
                        var billingAddress = book.BillingAddress;
                        if (billingAddress != null)
                        {
                            txtBillingName.Text = $"{billingAddress.FirstName} {billingAddress.LastName}";
                            txtBillingStreet.Text = $"{billingAddress.Address1} {billingAddress.Address2}";
                            txtBillingCityInProvince.Text = $"{billingAddress.City}, {billingAddress.StateProvinceName}, {billingAddress.ZipPostalCode}";
                            txtBillingEmail.Text = $"Email: {billingAddress.Email}";
                            txtBillingPhone.Text = $"Phone: {billingAddress.PhoneNumber}";
                        }

                        // The payment description arrives with HTML line breaks, turned here into
                        // newlines for the TextView; a null PaymentMethod throws and is reported
                        // as a billing error.
                        txtBillingCard.Text = book.PaymentMethod.Replace("<br />", "\n");
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("bind billing info errlor. " + ex.Message, ex);
                    }

                    try
                    {
                        var shippingAddress = book.ShippingAddress;
                        var pickupAddress = book.PickupAddress;
                        // Only Delivery and Pickup are handled; any other delivery type leaves the
                        // shipping block at its layout defaults.
                        if (book.CustomerDeliveryType == Enums.CustomerDeliveryType.Delivery)
                        {
                            if (shippingAddress != null)
                            {
                                txtShippingInformation.Text = "Shipping Information";
                                txtShippingName.Text = $"{shippingAddress.FirstName} {shippingAddress.LastName}";
                                txtShippingStreet.Text = $"{shippingAddress.Address1} {shippingAddress.Address2}";
                                txtShippingCityInProvince.Text = $"{shippingAddress.City}, {shippingAddress.StateProvinceName}, {shippingAddress.ZipPostalCode}";
                                txtShippingEmail.Text = $"Email: {shippingAddress.Email}";
                                txtShippingPhone.Text = $"Phone: {shippingAddress.PhoneNumber}";
                                txtShippingMethod.Text = "Delivery";
                            }
                            else
                            {
                                txtShippingInformation.Visibility = ViewStates.Gone;
                                txtShippingName.Visibility = ViewStates.Gone;
                                txtShippingStreet.Visibility = ViewStates.Gone;
                                txtShippingCityInProvince.Visibility = ViewStates.Gone;
                                txtShippingEmail.Visibility = ViewStates.Gone;
                                txtShippingPhone.Visibility = ViewStates.Gone;
                                txtShippingMethodDesc.Visibility = ViewStates.Gone;
                                txtShippingMethod.Visibility = ViewStates.Gone;
                            }
                                
                        }
                        else if(book.CustomerDeliveryType == Enums.CustomerDeliveryType.Pickup)
                        {
                            // Pickup shows the store address, city line and phone only, under a
                            // "Pickup Information" header.
                            if (pickupAddress != null)
                            {
                                txtShippingInformation.Text = "Pickup Information";
                                txtShippingStreet.Text = $"{pickupAddress.Address1}";
                                txtShippingCityInProvince.Text = $"{pickupAddress.City}, {pickupAddress.StateProvinceName}, {pickupAddress.ZipPostalCode}";
                                txtShippingPhone.Text = $"Phone: {pickupAddress.PhoneNumber}";
                                txtShippingMethod.Text = "Pickup";

                                // A pickup location has no recipient name or email to show, so
                                // those lines are hidden.
                                txtShippingName.Visibility = ViewStates.Gone;
                                txtShippingEmail.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                txtShippingInformation.Visibility = ViewStates.Gone;
                                txtShippingName.Visibility = ViewStates.Gone;
                                txtShippingStreet.Visibility = ViewStates.Gone;
                                txtShippingCityInProvince.Visibility = ViewStates.Gone;
                                txtShippingEmail.Visibility = ViewStates.Gone;
                                txtShippingPhone.Visibility = ViewStates.Gone;
                                txtShippingMethodDesc.Visibility = ViewStates.Gone;
                                txtShippingMethod.Visibility = ViewStates.Gone;
                            }
                            
                        }

                        // Shipping Date
                        if(book.CustomerDeliveryType == Enums.CustomerDeliveryType.Delivery)
                        {
                            txtDeliverOnDesc.Text = "Deliver On";
                            txtDeliveryInstructionsDesc.Text = "For delivery";
                        }
                        else if(book.CustomerDeliveryType == Enums.CustomerDeliveryType.Pickup)
                        {
                            txtDeliverOnDesc.Text = "Pick Up On";
                            txtDeliveryInstructionsDesc.Text = "For pickup";
                        }
                        
                        // When only pickup is allowed, the delivery-instructions input and its
                        // counter are hidden whatever the delivery type.
                        if (checkoutConfirmModel.IsOnlyPickUpAllowed)
                        {
                            txtDeliveryInstructionsDesc.Visibility = ViewStates.Gone;
                            etDeliveryInstructions.Visibility = ViewStates.Gone;
                            txtDeliveryInstructionsCountDesc.Visibility = ViewStates.Gone;
                        }

                        // The comparison uses ToLower, so matching ignores case; any other method
                        // name replaces the "Delivery" or "Pickup" text set above. Example:
                        // "Express" shows "Express".
                        if (!string.IsNullOrEmpty(book.ShippingMethod) && book.ShippingMethod.ToLower() != "delivery" && book.ShippingMethod.ToLower() != "in-store pickup")
                        {
                            txtShippingMethod.Text = book.ShippingMethod;
                        }

                        if (string.IsNullOrEmpty(book.ShippingMethod) || book.ShippingMethod.ToLower() == "delivery" || book.ShippingMethod.ToLower() == "in-store pickup" || book.ShippingMethod.ToLower().StartsWith("drop off at"))
                        {
                            txtDeliverOn.Text = $"{book.DeliveryOnDate} {book.DeliveryOnTime}";
                        }
                        else
                        {
                            txtDeliverOn.Visibility = ViewStates.Gone;
                            txtDeliverOnDesc.Visibility = ViewStates.Gone;
                            txtShippingMethod.Text = book.ShippingMethod;
                        }

                        var orderTotalModel = checkoutConfirmModel.OrderTotalsModel;


                        // Only one discount is shown, checked in the order subtotal, order total,
                        // shipping. Example: SubTotalDiscount empty, OrderTotalDiscount "-$5.00"
                        // and ShippingDiscount "-$2.00" gives "-$5.00".
                        if(string.IsNullOrEmpty(orderTotalModel.SubTotalDiscount))
                        {
                            //No subtotal discount
                            if (string.IsNullOrEmpty(orderTotalModel.OrderTotalDiscount))
                            {
                                // No order total discount
                                if (string.IsNullOrEmpty(orderTotalModel.ShippingDiscount))
                                {
                                    discountLayout.Visibility = ViewStates.Gone;
                                    txtDiscountValue.Text = string.Empty;
                                }
                                else
                                {
                                    // shipping discount exist
                                    discountLayout.Visibility = ViewStates.Visible;
                                    txtDiscountValue.Text = orderTotalModel.ShippingDiscount;
                                }
                            }
                            else
                            {
                                // order total discount exist
                                discountLayout.Visibility = ViewStates.Visible;
                                txtDiscountValue.Text = orderTotalModel.OrderTotalDiscount;
                            }
                        }
                        else
                        {
                            // subtotal discount exist
                            discountLayout.Visibility = ViewStates.Visible;
                            txtDiscountValue.Text = orderTotalModel.SubTotalDiscount;
                        }

                        // The savings row appears only when YouSave holds text; its text is
                        // cleared when hidden.
                        if(string.IsNullOrEmpty(orderTotalModel.YouSave))
                        {
                            txtYouSaveValue.Text = string.Empty;
                            youSaveLayout.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            txtYouSaveValue.Text = orderTotalModel.YouSave;
                            youSaveLayout.Visibility = ViewStates.Visible;
                        }

                        //Store account layout
                        if(orderTotalModel.StoreAccountTotalValue > 0 || orderTotalModel.CardTotalValue > 0)
                        {
                            storeAccountLayout.Visibility = ViewStates.Visible;

                            if(orderTotalModel.StoreAccountTotalValue > 0)
                            {
                                storeAccountTotalLayout.Visibility = ViewStates.Visible;
                                txtStoreAccountTotal.Text = orderTotalModel.StoreAccountTotal;
                            }
                            else
                            {
                                storeAccountTotalLayout.Visibility = ViewStates.Gone;
                            }

                            if(orderTotalModel.CardTotalValue > 0)
                            {
                                cardTotalLayout.Visibility = ViewStates.Visible;
                                txtCardTotal.Text = orderTotalModel.CardTotal;
                            }
                            else
                            {
                                cardTotalLayout.Visibility = ViewStates.Gone;
                            }
                        }
                        else
                        {
                            storeAccountLayout.Visibility = ViewStates.Gone;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("bind shipping info error " + ex.Message, ex);
                    }

                    try
                    {
                        // Items are grouped by category before rendering, so each category header
                        // is followed by its items.
                        var orderItemSections = getSortedItemSections(checkoutConfirmModel.ShoppingCartModel.Items);

                        if (orderItemSections != null)
                        {
                            // updateGrid only appends to confirmProductsLayout, so this binding
                            // expects the freshly inflated view from OnCreateView.
                            updateGrid(orderItemSections);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("bind cart items error " + ex.Message, ex);
                    }

                    try
                    {
                        var orderTotalsModel = checkoutConfirmModel.OrderTotalsModel;

                        txtSubTotalValue.Text = orderTotalsModel.SubTotal;

                        // An empty method or "delivery" uses the label for the current
                        // SubscriptionMode, which must be 0, 1 or 2 to index ServiceFeeText; any
                        // other method shows "Shipping".
                        if (string.IsNullOrEmpty(orderTotalsModel.SelectedShippingMethod))
                        {
                            txtServiceFeeDesc.Text = ServiceFeeText[orderTotalsModel.SubscriptionMode];
                        }
                        else
                        {
                            if(orderTotalsModel.SelectedShippingMethod.ToLower() == "delivery")
                            {
                                txtServiceFeeDesc.Text = ServiceFeeText[orderTotalsModel.SubscriptionMode];
                            }
                            else
                            {
                                txtServiceFeeDesc.Text = "Shipping";
                            }
                        }

                        // The fee value is shown only when the order needs shipping and a Shipping
                        // string exists; mode 1 shows SubscriptionPrice instead of the shipping
                        // charge. The label above can stay visible while the value is hidden.
                        if (orderTotalsModel.RequiresShipping && orderTotalsModel.Shipping != null)
                        {
                            if(orderTotalsModel.SubscriptionMode == 1)
                            {
                                txtServiceFeeValue.Text = orderTotalsModel.SubscriptionPrice;
                            }
                            else
                            {
                                txtServiceFeeValue.Text = orderTotalsModel.Shipping;
                            }

                            txtServiceFeeValue.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            txtServiceFeeValue.Visibility = ViewStates.Gone;
                        }

                        txtTaxValue.Text = orderTotalsModel.Tax;
                        txtEstimatedTotalValue.Text = orderTotalsModel.OrderTotal;

                        // The policy comes from the app-wide WorkContext, not the checkout model;
                        // a null MIME type makes the WebView use its text/html default.
                        if (!string.IsNullOrEmpty(WorkContext.Instance.CancelllationPolicyMessage))
                        {
                            txtCancellationPolicy.LoadData(WorkContext.Instance.CancelllationPolicyMessage, null, "utf-8");
                        }

                        // Passes the model's own list, which showProductOptions changes by
                        // inserting the placeholder; confirmOrder's index lookup relies on that
                        // change.
                        showProductOptions(checkoutConfirmModel.OutOfStockProductOptions);

                        // async void and not awaited, so the instruction checkboxes appear after
                        // GetOrderInstructions returns.
                        generateCheckBoxes();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("bind order summary error " + ex.Message, ex);
                    }
                }
            }
            catch (Exception e)
            {
                // Also receives the wrapped exceptions from the inner blocks, whose messages start
                // with the section prefix.
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, e, "ConfirmOrderFragment.syncData");
            }
        }


        /// <summary>
        /// Awaits the tips model and then shows each tip row only when its Display flag is set; a
        /// null model hides both rows. The code after the await updates views, so it relies on
        /// resuming on the UI thread.
        /// </summary>
        async void syncTips()
        {
            _tipsModel = await _checkoutViewModel.GetTipsModel();

            if(_tipsModel != null)
            {
                if (_tipsModel.DisplayPersonalShopperTips)
                {
                    shopperTipsLayout.Visibility = ViewStates.Visible;
                    // The click handlers change IsSelected on _tipsModel's list and then refresh
                    // this adapter to show the new selection.
                    TipAdapter psTipAdapter = new TipAdapter(ParentActivity, Resource.Layout.ItemTipOption, _tipsModel.PersonalShopperTips);
                    psTipAdapter.ItemClick += PersonalShopperTip_ItemClick;
                    recShopperTips.SetAdapter(psTipAdapter);
                }
                else
                {
                    shopperTipsLayout.Visibility = ViewStates.Gone;
                }

                if (_tipsModel.DisplayDriverTips)
                {
                    driverTipsLayout.Visibility = ViewStates.Visible;
                    TipAdapter dTipAdapter = new TipAdapter(ParentActivity, Resource.Layout.ItemTipOption, _tipsModel.DriverTips);
                    dTipAdapter.ItemClick += DriverTip_ItemClick;
                    recDriverTips.SetAdapter(dTipAdapter);
                }
                else
                {
                    driverTipsLayout.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                shopperTipsLayout.Visibility = ViewStates.Gone;
                driverTipsLayout.Visibility = ViewStates.Gone;
            }
        }


        /// <summary>
        /// Single selection with toggle: tapping an item flips it and clears all others. Example:
        /// [A selected, B, C], tap position 2 → A off, C on; tap 2 again → none selected.
        /// confirmOrder takes the first selected tip.
        /// </summary>
        void PersonalShopperTip_ItemClick(object sender, int position)
        {
            try
            {
                if (_tipsModel.PersonalShopperTips != null)
                {
                    for (int i = 0; i < _tipsModel.PersonalShopperTips.Count; i++)
                    {
                        if (i == position)
                            _tipsModel.PersonalShopperTips[i].IsSelected = !_tipsModel.PersonalShopperTips[i].IsSelected;
                        else
                            _tipsModel.PersonalShopperTips[i].IsSelected = false;
                    }

                    ((TipAdapter)recShopperTips.GetAdapter()).NotifyDataSetChanged();
                }
            }
            catch(Exception e)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, e, "ConfirmOrderFragment.PersonalShopperTip_ItemClick");
            }
        }

        /// <summary>
        /// Same single-select toggle as the shopper tips, applied to DriverTips and the driver
        /// list.
        /// </summary>
        void DriverTip_ItemClick(object sender, int position)
        {
            try
            {
                if (_tipsModel.DriverTips != null)
                {
                    for (int i = 0; i < _tipsModel.DriverTips.Count; i++)
                    {
                        if (i == position)
                            _tipsModel.DriverTips[i].IsSelected = !_tipsModel.DriverTips[i].IsSelected;
                        else
                            _tipsModel.DriverTips[i].IsSelected = false;
                    }

                    ((TipAdapter)recDriverTips.GetAdapter()).NotifyDataSetChanged();
                }
            }
            catch(Exception e)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, e, "ConfirmOrderFragment.DriverTip_ItemClick");
            }
        }

        /// <summary>
        /// Clears old boxes before adding, so repeat calls do not stack duplicates; one CheckBox is
        /// added per instruction in list order. If the call fails, the layout is left empty.
        /// </summary>
        async void generateCheckBoxes()
        {
            var successful = await _checkoutViewModel.GetOrderInstructions();

            if (checkboxLayout.ChildCount > 0)
            {
                checkboxLayout.RemoveAllViews();
            }

            if (successful)
            {
                foreach (var orderInstruction in _checkoutViewModel.OrderInstructionList)
                {
                    CheckBox orderCheckbox = new CheckBox(ParentActivity);

                    // confirmOrder paints a required unchecked box red; checking it sets the
                    // background back to white.
                    orderCheckbox.CheckedChange += (sender, args) =>
                    {
                        if (args.IsChecked)
                            ((CheckBox)sender).SetBackgroundColor(Color.White);
                    };

                    orderCheckbox.SetTextAppearance(Resource.Style.AmpTextMediumBlackStyle);

                    if (!string.IsNullOrEmpty(orderInstruction.Title))
                    {
                        // An empty or null Title gives an unlabeled box, so the count still
                        // matches OrderInstructionList.
                        orderCheckbox.Text = StringHelper.GetHtml(orderInstruction.Title).ToString();
                    }
                    else
                    {
                        orderCheckbox.Text = string.Empty;
                    }

                    checkboxLayout.AddView(orderCheckbox);
                }
            }
        }

        /// <summary>
        /// Inserts the placeholder into the caller's list, changing the model's list itself.
        /// confirmOrder depends on this offset. A list that already starts with it, from an
        /// earlier bind of the same model, gets no second one.
        /// </summary>
        void showProductOptions(SelectList items)
        {
            // An empty option list becomes just ["Select option"], so the spinner offers nothing
            // to choose and the place-order button never becomes enabled.
            if (items.Count == 0 || items[0].Text != "Select option")
                items.Insert(0, new SelectListItem { Text = "Select option" });

            // The adapter takes the changed list, so spinner positions line up with
            // OutOfStockProductOptions indexes.
            DeliverOnDropdownListAdapter orderAdapter = new DeliverOnDropdownListAdapter(this.Activity, items);
            spnOption.Adapter = orderAdapter;
        }


        /// <summary>
        /// Updates the grid.
        /// </summary>
        /// <param name="sections">Sections.</param>
        void updateGrid(Dictionary<string, List<OrderDetailsModel.OrderItems>> sections)
        {
            try
            {
                // Rows are inflated only while the fragment is attached, since the inflater comes
                // from the parent activity.
                if (this.IsAdded)
                {
                    //inflate new layout
                    foreach (var section in sections.Keys)
                    {
                        // One header view per category, followed by that category's item rows, all
                        // added to the same vertical layout.
                        View viewHeader = ((Activity)ParentActivity).LayoutInflater.Inflate(Resource.Layout.ItemContentConfirmOrderSubTitle, null);

                        TextView txtCategoryTitle = viewHeader.FindViewById<TextView>(Resource.Id.ConfirmOrderItemSummarySubTitleLabel);
                        txtCategoryTitle.Text = section;

                        confirmProductsLayout.AddView(viewHeader);

                        foreach (var book in sections[section])
                        {
                            View viewItem = ((Activity)ParentActivity).LayoutInflater.Inflate(Resource.Layout.ItemContentConfirmOrder, null);

                            TextView txtProductName = viewItem.FindViewById<TextView>(Resource.Id.ConfirmOrderItemSummaryNameLabel);
                            TextView txtProductPrice = viewItem.FindViewById<TextView>(Resource.Id.ConfirmOrderItemSummaryPriceValue);

                            TextView txtProductQty = viewItem.FindViewById<TextView>(Resource.Id.ConfirmOrderItemSummaryQtyValue);
                            TextView txtProductTotal = viewItem.FindViewById<TextView>(Resource.Id.ConfirmOrderItemSummaryTotalValue);
                            TextView txtSpecialInstruction = viewItem.FindViewById<TextView>(Resource.Id.ConfirmOrderTxtNote);

                            // AttributeInfo, which may come from the cart section's productName,
                            // is rendered as HTML and replaces the plain product name.
                            if (string.IsNullOrEmpty(book.AttributeInfo))
                            {
                                txtProductName.Text = book.ProductName;
                            }
                            else
                            {
                                txtProductName.TextFormatted = StringHelper.GetHtml(book.AttributeInfo);
                            }
                            txtProductPrice.Text = book.UnitPrice;

                            txtProductQty.Text = book.Quantity.ToString();
                            // The custom format puts a literal "$" before two fixed decimals; for
                            // a numeric SubTotal of 3.5 this gives "$3.50".
                            txtProductTotal.Text = string.Format("{0:$0.00}", book.SubTotal);

                            // The note row shows only when the item has a customer note.
                            if (txtSpecialInstruction != null && !string.IsNullOrEmpty(book.CustomerNote))
                            {
                                txtSpecialInstruction.Visibility = ViewStates.Visible;
                                txtSpecialInstruction.Text = book.CustomerNote;
                            }
                            else
                            {
                                txtSpecialInstruction.Visibility = ViewStates.Gone;
                            }

                            confirmProductsLayout.AddView(viewItem);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, e, "ConfirmOrderFragment.updateGrid");
            }
        }

        /// <summary>
        /// Checks the instruction boxes, builds the argument list, submits through the view model,
        /// then either resets app state and opens the order-placed screen or shows the last error.
        /// </summary>
        async void confirmOrder()
        {
            try
            {
                string checkedValue = "";
                // Child i of checkboxLayout is paired with instruction i, which holds because
                // generateCheckBoxes added exactly one box per instruction in list order.
                if (_checkoutViewModel.OrderInstructionList != null)
                {
                    var childCount = checkboxLayout.ChildCount;
                    for(int i = 0; i < childCount; i++)
                    {
                        CheckBox checkBox = (CheckBox)checkboxLayout.GetChildAt(i);
                        OrderInstruction instruction = _checkoutViewModel.OrderInstructionList[i];

                        // Types 1 to 3 are optional: a checked box with a value appends
                        // "type|value," with tags stripped. Example: type 2 with Value
                        // "<b>Leave</b> at door" appends "2|Leave at door,".
                        switch (instruction.Type)
                        {
                            case 1:
                                if (checkBox.Checked)
                                {
                                    if (!string.IsNullOrEmpty(instruction.Value))
                                        checkedValue += "1|" + Regex.Replace(instruction.Value, @"<.*?>", string.Empty) + ",";
                                }

                                break;

                            case 2:
                                if (checkBox.Checked)
                                {
                                    if (!string.IsNullOrEmpty(instruction.Value))
                                        checkedValue += "2|" + Regex.Replace(instruction.Value, @"<.*?>", string.Empty) + ",";
                                }

                                break;

                            case 3:
                                if (checkBox.Checked)
                                {
                                    if (!string.IsNullOrEmpty(instruction.Value))
                                        checkedValue += "3|" + Regex.Replace(instruction.Value, @"<.*?>", string.Empty) + ",";
                                }

                                break;

                            // Types 4 to 6 must be checked; the first unchecked one is painted red
                            // and the method returns before the overlay appears or anything is
                            // sent. Later unchecked boxes are not marked.
                            case 4:
                            case 5:
                            case 6:
                                if (!checkBox.Checked)
                                {
                                    checkBox.SetBackgroundColor(Color.Red);
                                    return;
                                }

                                break;

                            default:
                                break;
                        }
                    }
                }

                // Turns non-breaking-space entities into spaces and drops the trailing comma.
                // Example: "1|A,3|B," becomes "1|A,3|B".
                checkedValue = checkedValue.Replace("&nbsp;", " ");
                if (checkedValue.LastIndexOf(",") != -1) {
                    checkedValue = checkedValue.Remove(checkedValue.LastIndexOf(","));
                }
                    

                // The finally block hides the overlay on every exit path, including exceptions.
                ShowLoadingOverlay();
                _checkoutViewModel.SubscriptionModel = null;

                var specialInstructions = etSpecialInstructions.Text;
                var cashierInstructions = etCashierInstructions.Text;
                var deliveryInstructions = etDeliveryInstructions.Text;
                var name = etName.Text;

                if (_checkoutViewModel == null) throw new ArgumentNullException("_checkoutViewModel is null");

                var model = _checkoutViewModel.CheckoutConfirmModel;
                string selectedValue = "", selectedAttributes = "";

                // Thanks to the placeholder at index 0, spinner position p maps to list item p;
                // position 0, or one past the list, leaves both values empty.
                if (model != null && model.OutOfStockProductOptions != null && spnOption.SelectedItemPosition > 0 && spnOption.SelectedItemPosition < model.OutOfStockProductOptions.Count)
                {
                    var item = model.OutOfStockProductOptions[spnOption.SelectedItemPosition];
                    if(item != null)
                    {
                        selectedValue = item.Text;
                        selectedAttributes = item.Value;
                    }
                }

                var paymentInfoJSON = _checkoutViewModel.paymentInfoJSON;
                var DeviceInfo = DeviceInfoService.Instance;
                var platformInfo = DeviceInfo.GetPlatformInfo();

                // A missing payment JSON is sent as an empty string, never null.
                if (string.IsNullOrEmpty(paymentInfoJSON))
                {
                    paymentInfoJSON = "";
                }

                // Each tip amount stays 0 when there is no tips model, the section is hidden, or
                // no tip is selected.
                var pstipAmount = 0;
                var dtipAmount = 0;
                
                if(_tipsModel != null)
                {
                    if (_tipsModel.DisplayPersonalShopperTips)
                    {
                        var pstip = _tipsModel.PersonalShopperTips.FirstOrDefault(x => x.IsSelected);

                        if (pstip != null)
                            pstipAmount = pstip.TipAmount;
                    }

                    if(_tipsModel.DisplayDriverTips)
                    {
                        var dtip = _tipsModel.DriverTips.FirstOrDefault(x => x.IsSelected);

                        if (dtip != null)
                            dtipAmount = dtip.TipAmount;
                    }
                }

                // The checked instruction values go in as one string of "type|value" pairs joined
                // by commas.
                bool confirmOrderResult = await _checkoutViewModel.ConfirmOrder(specialInstructions, cashierInstructions, deliveryInstructions, name, selectedValue, selectedAttributes, paymentInfoJSON, platformInfo, checkedValue, pstipAmount, dtipAmount);

                // On success the order of steps is: analytics, clear saved instructions, empty and
                // reload the cart, fetch the placed-order notice, reset delivery, open the next
                // screen, then reset catalog and recipe state.
                if (confirmOrderResult)
                {
                    //order confirm success
                    AnalyticsHelper.Instance.TrackCheckout(_checkoutViewModel.CheckoutConfirmModel);

                    _checkoutViewModel.ClearInstructions();

                    ClientShoppingCartViewModel.Instance.ClearData();
                    await ClientShoppingCartViewModel.Instance.UpdateData();

                    await CheckoutViewModel.Instance.GetOrderPlacedNoticeModel();

                    // The chosen delivery date is cleared before DeliveryChange runs, so the next
                    // order starts without a date.
                    DeliveryViewModel.Instance.DeliverySettingsModel.DeliveryDate = string.Empty;

                    DeliveryViewModel.Instance.DeliveryChange();

                    var intent = new Intent(ParentActivity, typeof(OrderPlacedActivity));

                    ParentActivity.StartActivity(intent);

                    ProductCatalogViewModel.Instance.IsFromConfirmOrder = true;
                    ProductCatalogViewModel.Instance.Clear();
                    RecipeProductCatalogViewModel.Instance.RecipeSearchQuery = null;
                }
                else
                {
                    //order placed unsuccessful
                    //place order error append

                    if (!ParentActivity.IsFinishing)
                    {
                        if (_checkoutViewModel.OrderPlacedErrors != null && _checkoutViewModel.OrderPlacedErrors.Count > 0)
                        {
                            // Only the most recent error in OrderPlacedErrors is shown.
                            DialogHelper.ShowNormalDialog(ParentActivity, _checkoutViewModel.OrderPlacedErrors[_checkoutViewModel.OrderPlacedErrors.Count - 1]);
                        }
                        else
                        {
                            DialogHelper.ShowNormalDialog(ParentActivity, "Error");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the view-model calls or from reading the views end here and are
                // labeled with this method's name.
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ConfirmOrderFragment.confirmOrder");
            }
            finally 
            {
                HideLoadingOverlay();
            }
        }
    }
}
