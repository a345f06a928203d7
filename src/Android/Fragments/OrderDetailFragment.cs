/*
 * Shows one order's details in an Android fragment and runs the actions a shopper can take on it:
 * view the receipt, rename the order, reorder, make a last-minute change, cancel, and chat.
 * OnCreateView inflates the layout, and initControls stores every view in a field and wires the
 * click handlers. The host then calls SyncData with an order id. SyncData sets OrderId, takes the
 * shared MyAccountViewModel and ClientShoppingCartViewModel instances, fetches an
 * OrderDetailsModel, and calls updateDetails, which fills texts and toggles visibility.
 * updateDetails uses getSortedItemSections to group the line items by category and updateGrid to
 * append one row per item. The action handlers use the view models and order data that SyncData
 * stored, so SyncData needs to have run before those buttons are pressed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using LinearLayout = Android.Widget.LinearLayout;
using RelativeLayout = Android.Widget.RelativeLayout;
using TextView = Android.Widget.TextView;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// Holds no order data until SyncData runs. Every field below is either a view reference bound
    /// in initControls or state set by SyncData and the action handlers.
    /// </summary>
    public class OrderDetailFragment : BaseFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// base.OnCreateView is called, but its return value is discarded. The layout inflated here
        /// is the fragment's view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // attachToRoot is false, so container only provides layout parameters. Android
            // attaches the returned view itself.
            View view = inflater.Inflate(Resource.Layout.inf_orderdetails, container, false);
            // Binding happens before the view is returned, so the view fields are set by the time
            // SyncData and updateDetails write to them.
            initControls(view);
            return view;
        }

        /// <summary>
        /// Looks up each view by resource id and subscribes the click handlers. Any exception, such
        /// as a null view being dereferenced, is shown in an error dialog. The fields after the
        /// failing statement then stay null.
        /// </summary>
        private void initControls(View view)
        {
            try
            {
                LoadingOverlay = view.FindViewById(Resource.Id.layout_loadingOverlay);
                SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.scl_content);
                SclContent.ScrollEventHandler += SclContent_ScrollChange;
                InitClearFocus();
                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btn_move_top);
                BtnMoveTop.Click += BtnMoveTop_Click;

                contentLayout = view.FindViewById<LinearLayout>(Resource.Id.contentLayout);
                txtDate = view.FindViewById<TextView>(Resource.Id.txt_date);
                txtOrderId = view.FindViewById<TextView>(Resource.Id.txt_orderId);
                btnViewReceipt = view.FindViewById<Button>(Resource.Id.btn_viewReceipt);
                // The handler reads OrderId when the button is clicked, not when it is wired, so
                // it picks up the id that SyncData sets later.
                btnViewReceipt.Click += delegate
                {
                    Intent intent = new Intent(ParentActivity, typeof(ReceiptActivity));
                    intent.PutExtra("OrderId", OrderId);
                    ParentActivity.StartActivity(intent);
                };
                etName = view.FindViewById<EditText>(Resource.Id.et_name);
                btnSetName = view.FindViewById<Button>(Resource.Id.btn_SetName);
                btnSetName.Click += delegate
                {
                    changeName();
                };
                txtBillingName = view.FindViewById<TextView>(Resource.Id.txt_billingName);
                txtBillingStreet = view.FindViewById<TextView>(Resource.Id.txt_billingStreet);
                txtBillingCityInProvince = view.FindViewById<TextView>(Resource.Id.txt_billingCityInProvince);
                txtBillingEmail = view.FindViewById<TextView>(Resource.Id.txt_billingEmail);
                txtBillingPhone = view.FindViewById<TextView>(Resource.Id.txt_billingPhone);
                txtBillingCard = view.FindViewById<TextView>(Resource.Id.txt_billingCard);

                shippingInformationLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_ShippingInformation);
                txtShippingInformation = view.FindViewById<TextView>(Resource.Id.txt_shippingInformation);
                txtShippingName = view.FindViewById<TextView>(Resource.Id.txt_shippingName);
                txtShippingStreet = view.FindViewById<TextView>(Resource.Id.txt_shippingStreet);
                txtShippingCityInProvince = view.FindViewById<TextView>(Resource.Id.txt_shippingCityInProvince);
                txtShippingEmail = view.FindViewById<TextView>(Resource.Id.txt_shippingEmail);
                txtShippingPhone = view.FindViewById<TextView>(Resource.Id.txt_shippingPhone);
                txtShippingMethodDesc = view.FindViewById<TextView>(Resource.Id.txt_shippingMethodDesc);
                txtShippingMethod = view.FindViewById<TextView>(Resource.Id.txt_shippingMethod);
                txtDeliverOn = view.FindViewById<TextView>(Resource.Id.txt_deliverTime);
                txtDeliverOnDesc = view.FindViewById<TextView>(Resource.Id.txt_deliverTimeTitle);

                contactInformationLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_ContactInformation);
                txtContactName = view.FindViewById<TextView>(Resource.Id.txt_contactName);
                txtContactEmail = view.FindViewById<TextView>(Resource.Id.txt_contactEmail);
                txtContactPhone = view.FindViewById<TextView>(Resource.Id.txt_contactPhone);

                detailProductsLayout = view.FindViewById<LinearLayout>(Resource.Id.detail_products_layout);
                txtSubTotalValue = view.FindViewById<TextView>(Resource.Id.txt_cart_sub_total);
                txtServiceFeeDesc = view.FindViewById<TextView>(Resource.Id.txt_serviceFeeDesc);
                txtServiceFeeValue = view.FindViewById<TextView>(Resource.Id.txt_cart_service_fee);
                txtTaxValue = view.FindViewById<TextView>(Resource.Id.txt_cart_tax);
                txtEstimatedTotalValue = view.FindViewById<TextView>(Resource.Id.txt_cart_estimated_total);
                youSaveLayout = view.FindViewById<RelativeLayout>(Resource.Id.layout_youSave);
                txtYouSaveValue = view.FindViewById<TextView>(Resource.Id.txt_you_save);
                shopperTipLayout = view.FindViewById<RelativeLayout>(Resource.Id.layout_shopperTip);
                driverTipLayout = view.FindViewById<RelativeLayout>(Resource.Id.layout_driverTip);
                txtShopperTipValue = view.FindViewById<TextView>(Resource.Id.txt_shopper_tip);
                txtDriverTipValue = view.FindViewById<TextView>(Resource.Id.txt_driver_tip);
                txtProductsOptionTitle = view.FindViewById<TextView>(Resource.Id.txt_productsOptionTitle);
                txtProductsOption = view.FindViewById<TextView>(Resource.Id.txt_outOfStockProductOption);
                // Both out-of-stock option views are forced visible here. updateDetails only sets
                // their text and never hides them.
                txtProductsOptionTitle.Visibility = ViewStates.Visible;
                txtProductsOption.Visibility = ViewStates.Visible;

                txtShopperInstructions = view.FindViewById<TextView>(Resource.Id.txt_shopperInstructions);
                txtDeliveryInstructions = view.FindViewById<TextView>(Resource.Id.txt_deliveryInstructions);
                txtShopperDesc = view.FindViewById<TextView>(Resource.Id.txt_shopperDesc);
                txtDeliveryDesc = view.FindViewById<TextView>(Resource.Id.txt_deliveryDesc);
                txtDiscountValue = view.FindViewById<TextView>(Resource.Id.txt_cart_order_discount);
                discountLayout = view.FindViewById<RelativeLayout>(Resource.Id.layout_discount);
                btnChat = view.FindViewById<Button>(Resource.Id.btn_go_to_chat);
                btnChat.Click += delegate
                {
                    openChat();
                };
                // Reorder and update each have two buttons. The "Only" ones stand alone, and the
                // other pair is used when both actions are allowed; updateDetails chooses which
                // set is visible.
                btnReorderOnly = view.FindViewById<Button>(Resource.Id.btn_reorderOnly);
                btnReorderOnly.Click += delegate
                {
                    reorder();
                };
                btnReorder = view.FindViewById<Button>(Resource.Id.btn_reorder);
                btnReorder.Click += delegate
                {
                    reorder();
                };
                btnUpdateOnly = view.FindViewById<Button>(Resource.Id.btn_updateOnly);
                // An async event handler. Exceptions inside LastMinuteOrderUpdate are caught
                // there, so none escape to the UI thread here.
                btnUpdateOnly.Click += async delegate
                {
                    await LastMinuteOrderUpdate();
                };
                btnUpdate = view.FindViewById<Button>(Resource.Id.btn_update);
                btnUpdate.Click += async delegate
                {
                    await LastMinuteOrderUpdate();
                };
                btnCancel = view.FindViewById<Button>(Resource.Id.btn_cancel);
                // Cancelling goes through a YES/NO confirmation first rather than calling
                // cancelOrder directly.
                btnCancel.Click += delegate
                {
                    confirmCancelOrder();
                };
                reorderUpdateLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_reorderUpdate);
                storeAccountLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_storeAccount);
                storeAccountTotalLayout = view.FindViewById<RelativeLayout>(Resource.Id.layout_storeAccountTotal);
                cardTotalLayout = view.FindViewById<RelativeLayout>(Resource.Id.layout_cardTotal);
                txtStoreAccountTotal = view.FindViewById<TextView>(Resource.Id.txt_storeAccountTotal);
                txtCardTotal = view.FindViewById<TextView>(Resource.Id.txt_cardTotal);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderDetailFragment.initControls");
            }
        }

        /// <summary>
        /// Runs the last-minute change of an order. The host activity is finished once the server
        /// has taken the update; after a refusal or an error this screen stays open with its buttons
        /// enabled, so the shopper can try again. The finally block hides the overlay.
        /// </summary>
        private async Task LastMinuteOrderUpdate()
        {
            try
            {
                // Falls back to the shared cart instance when SyncData has not assigned _cart yet.
                if (this._cart==null)
                {
                    this._cart = ClientShoppingCartViewModel.Instance;
                }
                ShowLoadingOverlay();
                // Both update buttons are disabled while the request is awaited, so a second tap
                // cannot send a second update.
                btnUpdateOnly.Enabled = false;
                btnUpdate.Enabled = false;
                bool result = await _cart.OrderUpdateAsync(OrderId);
                if (result)
                {
                    // The update-mode flag in the private "pref" preferences file is cleared and
                    // committed before the cart is refreshed. The stored state therefore says "not
                    // in update mode" unless the refreshed cart says otherwise.
                    ISharedPreferences sharedPreferences = ParentActivity.ApplicationContext.GetSharedPreferences("pref", FileCreationMode.Private);
                    ISharedPreferencesEditor editor = sharedPreferences.Edit();
                    editor.PutBoolean(ApiUrl.KEY_ISORDERUPDATEMODE, false);
                    editor.Commit();

                    await _cart.UpdateData();
                    
                    // Each link of the chain is null-checked. Only when the refreshed cart reports
                    // IsOrderUpdateMode is the flag set back to true together with this order's
                    // id. CartActivity then opens and this activity finishes.
                    if (_cart.CartRenderModel != null && _cart.CartRenderModel.cart != null && _cart.CartRenderModel.cart.IsOrderUpdateMode)
                    {
                        editor.PutBoolean(ApiUrl.KEY_ISORDERUPDATEMODE, true);
                        editor.PutInt(ApiUrl.KEY_UPDATEORDERID, OrderId);
                        editor.Commit();

                        Intent intent = new Intent(ParentActivity, typeof(CartActivity));
                        ParentActivity.StartActivity(intent);
                        ParentActivity.Finish();
                    }
                    else
                    {
                        // The stored update order id is reset to 0 whenever update mode is not
                        // entered.
                        editor.PutBoolean(ApiUrl.KEY_ISORDERUPDATEMODE, false);
                        editor.PutInt(ApiUrl.KEY_UPDATEORDERID, 0);
                        editor.Commit();

                        HideLoadingOverlay();

                        btnUpdate.SetBackgroundResource(Resource.Drawable.shr_button_gray);
                        // This early return skips re-enabling the buttons, and the activity closes.
                        ParentActivity.Finish();
                        return;
                    }
                }
                else
                {
                    // The server refused the change. The dialog is shown and the screen stays.
                    DialogHelper.ShowNormalDialog(Context, "Can't update this order.");
                }

                // Reached after a refusal, and also after the CartActivity branch, which finishes
                // the activity but does not return.
                HideLoadingOverlay();
                btnUpdateOnly.Enabled = true;
                btnUpdate.Enabled = true;
            }
            catch (Exception ex)
            {
                // Buttons are re-enabled so the shopper can retry. The finally block hides the
                // overlay on this path as well.
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderDetailFragment.LastMinuteOrderUpdate");
                btnUpdateOnly.Enabled = true;
                btnUpdate.Enabled = true;
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        /// <summary>
        /// async void, so callers cannot await it or observe its failures; errors only surface as a
        /// dialog. OrderId is set before the fetch, so the receipt, chat and update actions have an
        /// id even when loading fails.
        /// </summary>
        public async void SyncData(int orderId)
        {
            try
            {
                OrderId = orderId;
                _accountViewModel = MyAccountViewModel.Instance;
                _cart = ClientShoppingCartViewModel.Instance;
                ShowLoadingOverlay();
                OrderDetailsModel orderDetailsModel = await _accountViewModel.GetOrderDetail(OrderId);
                // A null result leaves any earlier _orderDetails and the current screen unchanged.
                if (orderDetailsModel != null)
                {
                    _orderDetails = orderDetailsModel;
                    updateDetails();
                }
                HideLoadingOverlay();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderDetailFragment.SyncData");
            }
        }

        /// <summary>
        /// Copies every field of _orderDetails into the views and decides which sections and
        /// buttons are visible. It does nothing when no details are loaded. An exception, for
        /// example from a null BillingAddress or PaymentMethod, stops the remaining updates and
        /// shows an error dialog.
        /// </summary>
        private void updateDetails()
        {
            try
            {
                if (_orderDetails == null)
                {
                    return;
                }
                txtOrderId.Text = _orderDetails.Id.ToString();
                txtDate.Text = _orderDetails.CreatedOnString;
                if (_orderDetails.DisplayViewReceipt)
                {
                    btnViewReceipt.Visibility = ViewStates.Visible;
                }
                else
                {
                    btnViewReceipt.Visibility = ViewStates.Gone;
                }
                etName.Text = _orderDetails.OrderName;
                AddressModel billingAddress = _orderDetails.BillingAddress;
                // Interpolating a null part yields an empty string, so a missing Address2 leaves a
                // trailing space rather than failing.
                txtBillingName.Text = $"{billingAddress.FirstName} {billingAddress.LastName}";
                txtBillingStreet.Text = $"{billingAddress.Address1} {billingAddress.Address2}";
                txtBillingCityInProvince.Text = $"{billingAddress.City}, {billingAddress.StateProvinceName} {billingAddress.ZipPostalCode}";
                txtBillingEmail.Text = $"Email: {billingAddress.Email}";
                txtBillingPhone.Text = $"Phone: {billingAddress.PhoneNumber}";
                // Only the exact "<br />" tag becomes a newline, for this plain TextView. Any
                // other markup is shown as typed.
                txtBillingCard.Text = _orderDetails.PaymentMethod.Replace("<br />", "\n");
                AddressModel shippingAddress = _orderDetails.ShippingAddress;
                AddressModel sourceAddress = _orderDetails.PickupAddress;

                // For delivery, the contact section is hidden and the shipping section shows the
                // shipping address. Without a shipping address, the whole section and the method
                // row are hidden.
                if (_orderDetails.CustomerDeliveryType == CustomerDeliveryType.Delivery)
                {
                    //display shipping Information
                    contactInformationLayout.Visibility = ViewStates.Gone;
                    if (shippingAddress != null)
                    {
                        shippingInformationLayout.Visibility = ViewStates.Visible;
                        txtShippingInformation.Text = "Shipping Information";
                        txtShippingName.Text = $"{shippingAddress.FirstName} {shippingAddress.LastName}";
                        txtShippingStreet.Text = $"{shippingAddress.Address1} {shippingAddress.Address2}";
                        txtShippingCityInProvince.Text = $"{shippingAddress.City}, {shippingAddress.StateProvinceName}, {shippingAddress.ZipPostalCode}";
                        txtShippingEmail.Text = shippingAddress.Email;
                        txtShippingPhone.Text = shippingAddress.PhoneNumber;
                        txtShippingMethod.Text = "Delivery";
                    }
                    else
                    {
                        shippingInformationLayout.Visibility = ViewStates.Gone;
                        txtShippingMethodDesc.Visibility = ViewStates.Gone;
                        txtShippingMethod.Visibility = ViewStates.Gone;
                    }
                }
                else if (_orderDetails.CustomerDeliveryType == CustomerDeliveryType.Pickup)
                {
                    //display pickup information.
                    contactInformationLayout.Visibility = ViewStates.Visible;
                    if (sourceAddress != null)
                    {
                        txtShippingInformation.Text = "Pickup Information";
                        txtShippingStreet.Text = $"{sourceAddress.Address1}";
                        txtShippingCityInProvince.Text = $"{sourceAddress.City}, {sourceAddress.StateProvinceName}, {sourceAddress.ZipPostalCode}";
                        txtShippingPhone.Text = $"Phone: {sourceAddress.PhoneNumber}";
                        txtShippingMethod.Text = "Pickup";

                        // The pickup address has no person, so the name and email rows are hidden.
                        txtShippingName.Visibility = ViewStates.Gone;
                        txtShippingEmail.Visibility = ViewStates.Gone;

                        //Display Contact Info
                        var customer = WorkContext.Instance.Customer;
                        txtContactName.Text = customer.FullName;
                        txtContactEmail.Text = $"Email: {customer.Email}";
                        txtContactPhone.Text = $"Phone: {customer.Phone}";
                    }
                    else
                    {
                        shippingInformationLayout.Visibility = ViewStates.Gone;
                        txtShippingMethodDesc.Visibility = ViewStates.Gone;
                        txtShippingMethod.Visibility = ViewStates.Gone;
                    }
                }

                // Comparison is case-insensitive through ToLower. Any method other than "delivery"
                // or "in-store pickup" replaces the "Delivery"/"Pickup" text with its own wording.
                // When the delivery type matches neither enum value, this is the only place the
                // method text is set.
                if (!string.IsNullOrEmpty(_orderDetails.ShippingMethod) && _orderDetails.ShippingMethod.ToLower() != "delivery" && _orderDetails.ShippingMethod.ToLower() != "in-store pickup")
                {
                    txtShippingMethod.Text = _orderDetails.ShippingMethod;
                }
                // Decides the date row. Named shipping methods other than "drop off at…" hide it,
                // because the method text stands in for a date. An empty DeliverOn also hides it.
                // Otherwise the label follows the delivery type. For example, "Ground" hides the
                // date, while "Drop off at front desk" keeps it.
                if (!string.IsNullOrEmpty(_orderDetails.ShippingMethod) && _orderDetails.ShippingMethod.ToLower() != "delivery" 
                    && _orderDetails.ShippingMethod.ToLower() != "in-store pickup" && !_orderDetails.ShippingMethod.ToLower().StartsWith("drop off at"))
                {
                    txtDeliverOnDesc.Visibility = ViewStates.Gone;
                    txtDeliverOn.Visibility = ViewStates.Gone;
                    txtShippingMethod.Text = _orderDetails.ShippingMethod;
                }
                else if (string.IsNullOrEmpty(_orderDetails.DeliverOn))
                {
                    txtDeliverOnDesc.Visibility = ViewStates.Gone;
                    txtDeliverOn.Visibility = ViewStates.Gone;
                }
                else
                {
                    // When the delivery type is neither Delivery nor Pickup, the label keeps the
                    // text from the layout.
                    if (_orderDetails.CustomerDeliveryType == CustomerDeliveryType.Delivery)
                    {
                        txtDeliverOnDesc.Text = "Deliver On";
                    }
                    else if (_orderDetails.CustomerDeliveryType == CustomerDeliveryType.Pickup)
                    {
                        // Pickup On
                         txtDeliverOnDesc.Text = "Pick Up On";
                    }
                    
                    txtDeliverOn.Text = _orderDetails.DeliverOn;
                }

                // A null result means grouping failed, and its error has already been shown, so no
                // rows are added.
                Dictionary<string, List<OrderDetailsModel.OrderItems>> sortedItemSections = getSortedItemSections();
                if (sortedItemSections != null)
                {
                    updateGrid(sortedItemSections);
                }
                // Totals arrive as preformatted strings and are shown unchanged.
                txtSubTotalValue.Text = _orderDetails.OrderSubtotalWithoutSavings;
                txtTaxValue.Text = _orderDetails.Tax;
                txtEstimatedTotalValue.Text = _orderDetails.OrderTotal;
                // The store-account block appears when either amount is present. Inside it, each
                // row is shown or hidden on its own, so one can be visible without the other.
                if (!string.IsNullOrEmpty(_orderDetails.StoreAccountTotal) || !string.IsNullOrEmpty(_orderDetails.CardTotal))
                {
                    //visible
                    storeAccountLayout.Visibility = ViewStates.Visible;
                    if (!string.IsNullOrEmpty(_orderDetails.StoreAccountTotal))
                    {
                        storeAccountTotalLayout.Visibility = ViewStates.Visible;
                        txtStoreAccountTotal.Text = _orderDetails.StoreAccountTotal;
                    }
                    else
                    {
                        storeAccountTotalLayout.Visibility = ViewStates.Gone;
                    }
                    if (!string.IsNullOrEmpty(_orderDetails.CardTotal))
                    {
                        cardTotalLayout.Visibility = ViewStates.Visible;
                        txtCardTotal.Text = _orderDetails.CardTotal;
                    }
                    else
                    {
                        cardTotalLayout.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    //gone
                    storeAccountLayout.Visibility = ViewStates.Gone;
                }
                // The fee label is "Service Fee:" for an empty method, delivery, in-store pickup,
                // or any method containing "drop off at". Any other method is labelled
                // "Shipping:". This test uses Contains, while the date test above uses StartsWith.
                if (string.IsNullOrEmpty(_orderDetails.ShippingMethod))
                {
                    txtServiceFeeDesc.Text = "Service Fee:";
                }
                else if (_orderDetails.ShippingMethod.ToLower() == "delivery" || _orderDetails.ShippingMethod.ToLower() == "in-store pickup" || _orderDetails.ShippingMethod.ToLower().Contains("drop off at"))
                {
                    txtServiceFeeDesc.Text = "Service Fee:";
                }
                else
                {
                    txtServiceFeeDesc.Text = "Shipping:";
                }
                txtServiceFeeValue.Text = _orderDetails.OrderShipping;
                // Each tip row appears only when its amount string is non-empty.
                if (string.IsNullOrEmpty(_orderDetails.PersonalShopperTip))
                {
                    shopperTipLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    shopperTipLayout.Visibility = ViewStates.Visible;
                    txtShopperTipValue.Text = _orderDetails.PersonalShopperTip;
                }

                if (string.IsNullOrEmpty(_orderDetails.DriverTip))
                {
                    driverTipLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    driverTipLayout.Visibility = ViewStates.Visible;
                    txtDriverTipValue.Text = _orderDetails.DriverTip;
                }
                txtProductsOption.Text = _orderDetails.OutOfStockProductOption;

                if (string.IsNullOrEmpty(_orderDetails.SpecialInstruction))
                {
                    txtShopperDesc.Visibility = ViewStates.Gone;
                    txtShopperInstructions.Visibility = ViewStates.Gone;
                }
                else
                {
                    txtShopperDesc.Visibility = ViewStates.Visible;
                    txtShopperInstructions.Visibility = ViewStates.Visible;
                    // The instructions are parsed as HTML, so markup in them is rendered rather
                    // than shown literally.
                    txtShopperInstructions.TextFormatted = StringHelper.GetHtml(_orderDetails.SpecialInstruction);
                }

                // With no delivery instructions, the label switches to its "No …" wording and the
                // text view is hidden. When the delivery type is neither value, the label keeps
                // its previous text.
                if (string.IsNullOrEmpty(_orderDetails.DeliveryInstructions))
                {
                    if (_orderDetails.CustomerDeliveryType == CustomerDeliveryType.Delivery)
                    {
                        txtDeliveryDesc.Text = "No For delivery";
                    }
                    else if (_orderDetails.CustomerDeliveryType == CustomerDeliveryType.Pickup)
                    {
                        //For Pickup
                        txtDeliveryDesc.Text = "No For pickup";
                    }

                    txtDeliveryInstructions.Visibility = ViewStates.Gone;
                }
                else
                {
                    if (_orderDetails.CustomerDeliveryType == CustomerDeliveryType.Delivery)
                    {
                        txtDeliveryDesc.Text = "For delivery:";
                    }
                    else if (_orderDetails.CustomerDeliveryType == CustomerDeliveryType.Pickup)
                    {
                        //For Pickup
                        txtDeliveryDesc.Text = "For pickup:";
                    }

                    txtDeliveryInstructions.Visibility = ViewStates.Visible;
                    // Instructions are uppercased before being rendered as HTML.
                    txtDeliveryInstructions.TextFormatted = StringHelper.GetHtml(_orderDetails.DeliveryInstructions.ToUpper());
                }

                // Button matrix: both flags show the paired layout and hide both "Only" buttons.
                // Reorder alone shows btnReorderOnly, change alone shows btnUpdateOnly, and
                // neither hides all three.
                if (_orderDetails.CanChangeOrder && _orderDetails.IsReOrderAllowed)
                {
                    btnReorderOnly.Visibility = ViewStates.Gone;
                    btnUpdateOnly.Visibility = ViewStates.Gone;
                    reorderUpdateLayout.Visibility = ViewStates.Visible;

                }
                else if (_orderDetails.IsReOrderAllowed)
                {
                    btnReorderOnly.Visibility = ViewStates.Visible;
                    btnUpdateOnly.Visibility = ViewStates.Gone;
                    reorderUpdateLayout.Visibility = ViewStates.Gone;
                }
                else if (_orderDetails.CanChangeOrder)
                {
                    btnReorderOnly.Visibility = ViewStates.Gone;
                    btnUpdateOnly.Visibility = ViewStates.Visible;
                    reorderUpdateLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    btnReorderOnly.Visibility = ViewStates.Gone;
                    btnUpdateOnly.Visibility = ViewStates.Gone;
                    reorderUpdateLayout.Visibility = ViewStates.Gone;
                }
                if (_orderDetails.IsChatAllowed)
                {
                    btnChat.Visibility = ViewStates.Visible;
                }
                else
                {
                    btnChat.Visibility = ViewStates.Gone;
                }
                if (_orderDetails.CanCancel)
                {
                    btnCancel.Visibility = ViewStates.Visible;
                }
                else
                {
                    btnCancel.Visibility = ViewStates.Gone;
                }
                // A subtotal discount takes priority over an order-total discount; only one is
                // shown. If both are present, the subtotal discount appears. If neither is, the
                // row is hidden and its text is cleared.
                if (string.IsNullOrEmpty(_orderDetails.OrderSubTotalDiscount))
                {
                    if (string.IsNullOrEmpty(_orderDetails.OrderTotalDiscount))
                    {
                        discountLayout.Visibility = ViewStates.Gone;
                        txtDiscountValue.Text = string.Empty;
                    }
                    else
                    {
                        discountLayout.Visibility = ViewStates.Visible;
                        txtDiscountValue.Text = _orderDetails.OrderTotalDiscount;
                    }
                }
                else
                {
                    discountLayout.Visibility = ViewStates.Visible;
                    txtDiscountValue.Text = _orderDetails.OrderSubTotalDiscount;
                }
                if (string.IsNullOrEmpty(_orderDetails.YouSave))
                {
                    txtYouSaveValue.Text = string.Empty;
                    youSaveLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    txtYouSaveValue.Text = _orderDetails.YouSave;
                    youSaveLayout.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderDetailFragment.updateDetails");
            }
        }

        /// <summary>
        /// Sends the current text of the name box as it is, including an empty string. It uses the
        /// loaded order's Id when available and otherwise OrderId. Success gives no feedback beyond
        /// the overlay closing.
        /// </summary>
        private async void changeName()
        {
            try
            {
                ShowLoadingOverlay();
                int id = _orderDetails != null ? _orderDetails.Id : OrderId;
                // _accountViewModel is assigned only in SyncData. Before that, this call throws,
                // and the exception is reported by the catch below.
                await _accountViewModel.SetOrderName(id, etName.Text);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderDetailFragment.changeName");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        /// <summary>
        /// Asks the server to copy this order into the cart. On success, it clears any chosen
        /// delivery date, refreshes the cart and opens CartActivity. The finally block finishes the
        /// host activity on every path: success, refusal or exception.
        /// </summary>
        private async void reorder()
        {
            try
            {
                ShowLoadingOverlay();
                // Both reorder buttons are disabled during the request so a double tap cannot
                // reorder twice.
                btnReorderOnly.Enabled = false;
                btnReorder.Enabled = false;

                int id = _orderDetails != null ? _orderDetails.Id : OrderId;
                bool result = await _accountViewModel.Reorder(id);
                if (result)
                {
                    // The delivery settings are shared through DeliveryViewModel.Instance, so
                    // clearing DeliveryDate here affects the cart screen opened next.
                    if (DeliveryViewModel.Instance.DeliverySettingsModel != null)
                    {
                        DeliveryViewModel.Instance.DeliverySettingsModel.DeliveryDate = string.Empty;
                    }
                    // _cart is not lazily filled here as it is in LastMinuteOrderUpdate, so this
                    // relies on SyncData having run.
                    await _cart.UpdateData();
                    Intent intent = new Intent(ParentActivity, typeof(CartActivity));
                    ParentActivity.StartActivity(intent);
                }
                btnReorderOnly.Enabled = true;
                btnReorder.Enabled = true;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderDetailFragment.reorder");
                btnReorderOnly.Enabled = true;
                btnReorder.Enabled = true;
            }
            finally
            {
                HideLoadingOverlay();

                ParentActivity.Finish();
            }
        }

        /// <summary>
        /// The dialog is built with Create and then configured on the AlertDialog itself. "NO" is
        /// bound to SetButton2 and "YES" to SetButton. Either tap closes the dialog, and only YES
        /// continues to cancelOrder.
        /// </summary>
        private void confirmCancelOrder()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(ParentActivity);
            AlertDialog alertDialog = builder.Create();
            alertDialog.SetTitle("");
            alertDialog.SetMessage("Are you sure you would like to cancel your order?");
            alertDialog.SetButton2("NO", delegate(object c, DialogClickEventArgs ev)
            {
                return;
            });
            alertDialog.SetButton("YES", delegate(object c, DialogClickEventArgs ev)
            {
                cancelOrder();
            });
            alertDialog.Show();
        }

        /// <summary>
        /// Handles the cancel result case by case. With a message, an OK dialog is shown (skipped
        /// if the activity is already finishing), and tapping OK finishes the activity only if
        /// Success is true. With no message and Success true, the activity finishes at once. A null
        /// result, or a failure with no message, shows nothing and re-enables the button.
        /// </summary>
        private async void cancelOrder()
        {
            try
            {
                ShowLoadingOverlay();
                btnCancel.Enabled = false;
                int id = _orderDetails != null ? _orderDetails.Id : OrderId;
                JsonOperationResult<string> result = await _accountViewModel.CancelOrder(id);
                // The overlay is hidden before any result dialog, so the dialog is not covered.
                // The finally block hides it again.
                HideLoadingOverlay();
                if (result != null)
                {
                    if (!string.IsNullOrEmpty(result.Message))
                    {
                        if (!ParentActivity.IsFinishing)
                        {
                            DialogHelper.ShowConfirmDialogWithOK(ParentActivity, result.Message, delegate (object sender, DialogClickEventArgs obj)
                            {
                                if (result.Success)
                                {
                                    ParentActivity.Finish();
                                }
                            });
                        }
                    }
                    else if (result.Success)
                    {
                        ParentActivity.Finish();
                    }
                }
                btnCancel.Enabled = true;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderDetailFragment.cancelOrder");
                btnCancel.Enabled = true;
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        /// <summary>
        /// Uses OrderId rather than _orderDetails.Id, so chat opens even when the details failed to
        /// load.
        /// </summary>
        private void openChat()
        {
            Intent intent = new Intent(ParentActivity, typeof(ChatActivity));
            intent.PutExtra("OrderId", OrderId);
            ParentActivity.StartActivity(intent);
        }

        /// <summary>
        /// Groups the line items by category name, and items with a null category go under "Other".
        /// No sorting is done; section order is whatever the Dictionary enumerates. For categories
        /// A, null, A, the result is {"A": [item1, item3], "Other": [item2]}. A null ProductItems
        /// list throws, shows a dialog, and returns null.
        /// </summary>
        private Dictionary<string, List<OrderDetailsModel.OrderItems>> getSortedItemSections()
        {
            try
            {
                Dictionary<string, List<OrderDetailsModel.OrderItems>> dictionary = new Dictionary<string, List<OrderDetailsModel.OrderItems>>();
                for (int i = 0; i < _orderDetails.ProductItems.Count; i++)
                {
                    OrderDetailsModel.OrderItems orderItems = _orderDetails.ProductItems[i];
                    string text = orderItems.ProductCategories ?? "Other";
                    if (!dictionary.ContainsKey(text))
                    {
                        dictionary.Add(text, new List<OrderDetailsModel.OrderItems>());
                    }
                    dictionary[text].Add(orderItems);
                }
                return dictionary;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderDetailFragment.getSortedItemSections");
            }
            return null;
        }

        /// <summary>
        /// Appends a header view per category, then one row per item, to detailProductsLayout.
        /// Existing children are not removed, so each call adds another full set of rows. Nothing
        /// is added while the fragment is not attached (IsAdded false).
        /// </summary>
        private void updateGrid(Dictionary<string, List<OrderDetailsModel.OrderItems>> sections)
        {
            try
            {
                if (IsAdded)
                {
                    foreach (string key in sections.Keys)
                    {
                        // Headers are inflated through the parent activity's inflater and items
                        // through the fragment's. Both use a null root, so the layout parameters
                        // come from detailProductsLayout when the view is added.
                        View view = ((Activity)ParentActivity).LayoutInflater.Inflate(Resource.Layout.inf_cart_section_header, null);
                        TextView textView = view.FindViewById<TextView>(Resource.Id.txt_cart_section_name);
                        textView.Text = key;
                        detailProductsLayout.AddView(view);
                        foreach (OrderDetailsModel.OrderItems orderItems in sections[key])
                        {
                            View view2 = LayoutInflater.Inflate(Resource.Layout.listitem_ordercell, null);
                            TextView textProductName = view2.FindViewById<TextView>(Resource.Id.order_cell_name);
                            TextView textProductPrice = view2.FindViewById<TextView>(Resource.Id.order_cell_price);
                            TextView textProductAmount = view2.FindViewById<TextView>(Resource.Id.order_cell_qty);
                            TextView textProductTotal = view2.FindViewById<TextView>(Resource.Id.order_cell_total);
                            TextView txtCustomerNote = view2.FindViewById<TextView>(Resource.Id.order_cell_customerNote);

                            if (string.IsNullOrEmpty(orderItems.AttributeInfo))
                            {
                                textProductName.Text = orderItems.ProductName;
                            }
                            else
                            {
                                // When attribute text exists, it is placed on a second line under
                                // the name through an HTML line break.
                                textProductName.TextFormatted = StringHelper.GetHtml(orderItems.ProductName + "<br>" + orderItems.AttributeInfo);
                            }
                            textProductPrice.Text = orderItems.UnitPrice;
                            textProductAmount.Text = orderItems.Quantity.ToString();
                            // The custom format adds a literal dollar sign and two decimals. A
                            // numeric SubTotal of 3.5 becomes "$3.50".
                            textProductTotal.Text = string.Format("{0:$0.00}", orderItems.SubTotal);
                            // The note view may be absent from the row layout, so both branches
                            // check for null. Nothing is touched when it is missing.
                            if (txtCustomerNote != null 
                                && !string.IsNullOrEmpty(orderItems.CustomerNote))
                            {
                                txtCustomerNote.Visibility = ViewStates.Visible;
                                txtCustomerNote.Text = orderItems.CustomerNote;
                            }
                            else if (txtCustomerNote != null)
                            {
                                txtCustomerNote.Visibility = ViewStates.Gone;
                            }
                            detailProductsLayout.AddView(view2);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "OrderDetailFragment.updateGrid");
            }
        }

        /// <summary>
        /// Assigned only in SyncData. changeName, reorder and cancelOrder call it without a null
        /// check.
        /// </summary>
        private MyAccountViewModel _accountViewModel;

        /// <summary>
        /// The last successfully loaded order. It stays null until a fetch returns data, and the
        /// handlers then fall back to OrderId.
        /// </summary>
        private OrderDetailsModel _orderDetails;

        /// <summary>
        /// Set by SyncData, or lazily by LastMinuteOrderUpdate from the shared singleton.
        /// </summary>
        private ClientShoppingCartViewModel _cart;

        /// <summary>
        /// Public so callers can read or set the id. SyncData overwrites it. The receipt, chat and
        /// update actions always use it, while rename, reorder and cancel prefer _orderDetails.Id.
        /// </summary>
        public int OrderId;

        private LinearLayout contentLayout;

        private TextView txtDate;

        private EditText etName;

        private Button btnViewReceipt;

        private Button btnSetName;

        private TextView txtBillingName;

        private TextView txtBillingStreet;

        private TextView txtBillingCityInProvince;

        private TextView txtBillingEmail;

        private TextView txtBillingPhone;

        private TextView txtBillingCard;

        private LinearLayout shippingInformationLayout;
        /// <summary>
        /// Shown only for pickup orders, and filled from the current WorkContext customer.
        /// </summary>
        private LinearLayout contactInformationLayout;

        /// <summary>
        /// Made visible only when the order can be both changed and reordered.
        /// </summary>
        private LinearLayout reorderUpdateLayout;

        private TextView txtShippingInformation;

        private TextView txtShippingName;

        private TextView txtShippingStreet;

        private TextView txtShippingCityInProvince;

        private TextView txtShippingEmail;

        private TextView txtShippingPhone;

        private TextView txtContactName;
        private TextView txtContactEmail;
        private TextView txtContactPhone;

        private TextView txtShippingMethodDesc;

        /// <summary>
        /// Holds "Delivery", "Pickup", or the order's own shipping method text, depending on the
        /// checks in updateDetails.
        /// </summary>
        private TextView txtShippingMethod;

        private TextView txtDeliverOn;

        private TextView txtDeliverOnDesc;

        private TextView txtSubTotalValue;

        private TextView txtShippingValue;

        private TextView txtServiceFeeDesc;

        private TextView txtServiceFeeValue;

        private TextView txtTaxValue;

        private TextView txtEstimatedTotalValue;

        private TextView txtProductsOptionTitle;

        private TextView txtProductsOption;

        private TextView txtShopperInstructions;

        private TextView txtDeliveryInstructions;

        private TextView txtShopperDesc;

        private TextView txtDeliveryDesc;

        private Button btnChat;

        /// <summary>
        /// Used when reordering is the only available action. btnReorder serves the combined case.
        /// </summary>
        private Button btnReorderOnly;

        /// <summary>
        /// Used when a last-minute change is the only available action. btnUpdate serves the
        /// combined case.
        /// </summary>
        private Button btnUpdateOnly;

        private Button btnReorder;

        private Button btnUpdate;

        private Button btnCancel;

        private TextView txtOrderId;

        private RelativeLayout shopperTipLayout;
        private RelativeLayout driverTipLayout;
        private TextView txtShopperTipValue;
        private TextView txtDriverTipValue;

        /// <summary>
        /// Receives the section headers and item rows appended by updateGrid.
        /// </summary>
        private LinearLayout detailProductsLayout;

        private TextView txtYouSaveValue;

        private RelativeLayout youSaveLayout;

        private RelativeLayout discountLayout;

        private TextView txtDiscountValue;

        /// <summary>
        /// Container for the store-account and card split. It is hidden when both amounts are
        /// empty.
        /// </summary>
        private LinearLayout storeAccountLayout;
        private RelativeLayout storeAccountTotalLayout;
        private RelativeLayout cardTotalLayout;
        private TextView txtStoreAccountTotal;
        private TextView txtCardTotal;
    }
}
