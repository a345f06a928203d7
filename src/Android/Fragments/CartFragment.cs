/*
 * Shows the shopping cart screen: the cart items grouped into sections, the subtotal, the delivery
 * slot, an optional discount coupon box, and either checkout or last-minute order-update actions.
 * Data comes from ClientShoppingCartViewModel.Instance and DeliveryViewModel.Instance. UpdateData
 * rebuilds the grid from the cart sections and records whether the minimum subtotal is met. It
 * then calls UpdateCartWithDelivery, which fills the delivery labels and ends in checkContinue to
 * set which buttons are shown and enabled. Server-side cart changes arrive through the
 * ServerCartItemUpdated event, which is attached while the fragment is resumed, and item edits
 * call back through CartItemUpdateListener. Order-update mode is tracked both on the cart model
 * and in the "pref" shared preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.PriceCalculation;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Store;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// Implements CartItemUpdateListener so that each per-section CartListItemAdapter created in
    /// UpdateData can report item edits back here through OnCartItemChanged.
    /// </summary>
    public class CartFragment : BaseFragment, CartItemUpdateListener
    {
        /// <summary>
        /// Cart view model taken from ClientShoppingCartViewModel.Instance in OnCreateView; every
        /// refresh, coupon action and order action reads and writes through it.
        /// </summary>
        private ClientShoppingCartViewModel _cart;

        /// <summary>
        /// Sectioned adapter for the grid; UpdateData clears and refills its sections on each
        /// refresh instead of creating a new adapter.
        /// </summary>
        ShoppingCartAdapter cartAdapter;

        private RelativeLayout rootView;
        private LinearLayout contentLayout, couponLayout, applyLayout, removeCouponLayout;
        private TextView txtDeliverOnValue, txtSubTotalValue, txtError;
        private TextView txtHaveCoupon, txtApplyStatus, txtCouponStatus;
        private TextView txtDeliverWeek, txtDeliverTitle, txtDeliverDesc, txtTotalDescription, txtSubTotalMinDesc;
        private CardView roundChangeBtnLayout, roundApplyBtnLayout, roundRemoveBtnLayout;
        private Button btnChange, btnCheckout, btnApply, btnRemoveCoupon;
        private EditText etCoupon;
        private ExpandableGridView gridShoppingCart;

        /// <summary>
        /// Set from PriceCalculationService.HasMinSubtotal in UpdateData; together with
        /// isDeliverDateSet it decides in checkContinue whether the checkout and update buttons are
        /// enabled.
        /// </summary>
        private bool isEnoughPrice;
        /// <summary>
        /// Becomes true at the end of UpdateCartWithDelivery whichever branch filled the delivery
        /// labels, and is never reset to false in this class.
        /// </summary>
        private bool isDeliverDateSet;
        /// <summary>
        /// Stays false until the 300 ms timer fires; while it is false, each global layout pass
        /// scrolls the content back to the top.
        /// </summary>
        private bool isCartLoaded;

        /// <summary>
        /// Format string from the more_none_specials resource; checkContinue fills its {0} with the
        /// extra amount, already formatted as currency.
        /// </summary>
        private string moreNoneSpecialsTemplate = null;
        /// <summary>
        /// Format string from the subTotalMinDescription resource, filled with the minimum subtotal
        /// in UpdateData.
        /// </summary>
        private string subTotalMinDescriptionFormat;
        /// <summary>
        /// One-shot timer created in setLayoutUpdateTimer; it stops and detaches itself on its
        /// first tick.
        /// </summary>
        private Timer countDownTimer;

        /// <summary>
        /// Containers for the add-to-last-order and last-minute-update actions;
        /// checkButtonsVisibility shows at most one of them.
        /// </summary>
        private LinearLayout addToLastOrder, lastMinOrderUpdate;
        private Button btnCheckout2, btnAddToLastOrder, btnUpdateOrder, btnCancelUpdateOrder;

        #region LifeCycle
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_cart, container, false);

            // The view model must be assigned before initControls, which reads its CartRenderModel
            // to set the coupon labels, and before syncData subscribes to its event.
            _cart = ClientShoppingCartViewModel.Instance;


            initControls(view);
            // syncData runs UpdateData, which needs the adapter and views found by initControls,
            // so the order of these calls matters; the timer then limits the scroll-to-top
            // behaviour to the first 300 ms.
            syncData();
            setLayoutUpdateTimer();

            return view;
        }

        public override void OnPause()
        {
            base.OnPause();
            try
            {
                // Detaching while paused keeps server updates from touching the views when the
                // fragment is not in the foreground; OnResume attaches the handler again.
                _cart.ServerCartItemUpdated -= Cart_ServerCartItemUpdated;

            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CartFragment.OnPause");
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Removing the handler first keeps a single subscription. syncData in OnCreateView has
            // already attached it, and without the removal the first resume would attach it a
            // second time, so each server update would refresh the cart twice.
            _cart.ServerCartItemUpdated -= Cart_ServerCartItemUpdated;
            _cart.ServerCartItemUpdated += Cart_ServerCartItemUpdated;

            // Refreshes the delivery labels on every resume, which also runs when the user comes
            // back from screens opened from here, such as delivery selection.
            UpdateCartWithDelivery();
        }
        #endregion

        #region UI
        void initControls(View view)
        {
            try
            {
                LoadingOverlay = view.FindViewById(Resource.Id.loadingOverlay);

                rootView = view.FindViewById<RelativeLayout>(Resource.Id.rootView);
                // Every layout pass calls Vto_GlobalLayout, which keeps the scroll view at the top
                // until the timer sets isCartLoaded; OnCountDown removes this handler.
                rootView.ViewTreeObserver.GlobalLayout += Vto_GlobalLayout;

                SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.scrlContent);

                contentLayout = view.FindViewById<LinearLayout>(Resource.Id.contentLayout);
                couponLayout = view.FindViewById<LinearLayout>(Resource.Id.couponLayout);
                applyLayout = view.FindViewById<LinearLayout>(Resource.Id.apply_layout);
                removeCouponLayout = view.FindViewById<LinearLayout>(Resource.Id.remove_layout);

                // Last Minute
                addToLastOrder = view.FindViewById<LinearLayout>(Resource.Id.add_to_last_layout);

                lastMinOrderUpdate = view.FindViewById<LinearLayout>(Resource.Id.last_minute_order_update);

                roundChangeBtnLayout = view.FindViewById<CardView>(Resource.Id.round_change_btn);
                roundApplyBtnLayout = view.FindViewById<CardView>(Resource.Id.round_apply_btn);
                roundRemoveBtnLayout = view.FindViewById<CardView>(Resource.Id.round_remove_btn);            

                btnAddToLastOrder = view.FindViewById<Button>(Resource.Id.btn_add_to_last_order);
                btnAddToLastOrder.Click += async (a, o) => { await addProductsToLastOrder(); };
                
                btnUpdateOrder = view.FindViewById<Button>(Resource.Id.btn_update_order);
                btnUpdateOrder.Click += (a, o) => { updateOrder(); };

                btnCancelUpdateOrder = view.FindViewById<Button>(Resource.Id.btn_cancel_update);
                btnCancelUpdateOrder.Click += async (a, o) => { await lastMinuteCancelOrderUpdate(); };

                btnApply = view.FindViewById<Button>(Resource.Id.btn_apply);
                btnApply.Click += (a, o) => { applyDiscountCoupon(); };

                btnRemoveCoupon = view.FindViewById<Button>(Resource.Id.btn_remove);
                btnRemoveCoupon.Click += (a, o) => { removeDiscountCoupon(); }; ;

                // Contents
                SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.scrlContent);

                InitClearFocus();

                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btnMoveTop);
                BtnMoveTop.Click += BtnMoveTop_Click;

                // Bottom
                txtDeliverOnValue = view.FindViewById<TextView>(Resource.Id.txt_deliver_on_value);
                txtSubTotalValue = view.FindViewById<TextView>(Resource.Id.txt_total_price);

                txtError = view.FindViewById<TextView>(Resource.Id.txt_error);

                txtHaveCoupon = view.FindViewById<TextView>(Resource.Id.txt_have_coupon);
                txtApplyStatus = view.FindViewById<TextView>(Resource.Id.txt_apply_status);
                txtCouponStatus = view.FindViewById<TextView>(Resource.Id.txt_coupon_status);

                txtDeliverWeek = view.FindViewById<TextView>(Resource.Id.txt_deliver_week);
                // The delivery week label starts hidden and is shown only by
                // UpdateCartWithDelivery when a period week was selected.
                txtDeliverWeek.Visibility = ViewStates.Gone;
                txtDeliverTitle = view.FindViewById<TextView>(Resource.Id.txt_deliver_title);
                txtDeliverDesc = view.FindViewById<TextView>(Resource.Id.txt_deliver_desc);
                txtDeliverDesc.Visibility = ViewStates.Gone;
                txtTotalDescription = view.FindViewById<TextView>(Resource.Id.txt_total_description);
                txtTotalDescription.Visibility = ViewStates.Gone;

                moreNoneSpecialsTemplate = view.Resources.GetString(Resource.String.more_none_specials);
                subTotalMinDescriptionFormat = view.Resources.GetString(Resource.String.subTotalMinDescription);

                btnChange = view.FindViewById<Button>(Resource.Id.btn_change);
                btnChange.Click += (a, o) => { gotoDeliverOn(); };

                btnCheckout = view.FindViewById<Button>(Resource.Id.btn_checkout);
                btnCheckout.Click += (a, o) => { gotoCheckout(); };

                btnCheckout2 = view.FindViewById<Button>(Resource.Id.btn_checkout2);
                btnCheckout2.Click += (a, o) => { gotoCheckout(); };

                gridShoppingCart = view.FindViewById<ExpandableGridView>(Resource.Id.grid_shopping_cart);
                cartAdapter = new ShoppingCartAdapter(ParentActivity);
                gridShoppingCart.Adapter = cartAdapter;

                etCoupon = view.FindViewById<EditText>(Resource.Id.et_coupon);

                txtSubTotalMinDesc = view.FindViewById<TextView>(Resource.Id.txt_subTotalMinDesc);
                txtSubTotalMinDesc.Visibility = ViewStates.Gone;

                // The coupon box appears only when the store allows discounts. Its initial labels
                // come from the coupon code already stored on the cart, and checkButtonsVisibility
                // may change them later in order-update mode.
                if(WorkContext.Instance.StoreIsShowDiscountBox)
                {
                    couponLayout.Visibility = ViewStates.Visible;

                    // Without a loaded cart model the box is shown empty, as if no coupon were
                    // applied.
                    if (_cart != null && _cart.CartRenderModel != null && _cart.CartRenderModel.cart != null)
                    {
                        if (string.IsNullOrEmpty(_cart.CartRenderModel.cart.CustomerCouponCode))
                        {
                            removeCouponLayout.Visibility = ViewStates.Gone;
                            txtCouponStatus.Text = "";
                            txtCouponStatus.Visibility = ViewStates.Gone;
                            txtApplyStatus.Text = "";
                        }
                        else
                        {
                            removeCouponLayout.Visibility = ViewStates.Visible;
                            txtCouponStatus.Visibility = ViewStates.Visible;
                            txtCouponStatus.Text = "The coupon was applied";
                            txtApplyStatus.Text = string.Format("Applied coupon - {0}",  _cart.CartRenderModel.cart.CustomerCouponCode);
                        }
                    }
                    else
                    {
                        removeCouponLayout.Visibility = ViewStates.Gone;
                        txtCouponStatus.Text = "";
                        txtApplyStatus.Text = "";
                    }
                }
                else
                {
                    couponLayout.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CartFragment.initControls");
            }
        }

        void syncData()
        {
            try
            {
                // This attaches the handler for the first time; OnResume removes it and adds it
                // again so it stays attached only once.
                _cart.ServerCartItemUpdated += Cart_ServerCartItemUpdated;

                UpdateData();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CartFragment.syncData");
            }
        }

        async Task addProductsToLastOrder()
        {
            // The button stays disabled during the server call so that a second tap cannot send
            // the products twice.
            ShowLoadingOverlay();

            btnAddToLastOrder.Enabled = false;

            var result = await ClientShoppingCartViewModel.Instance.AddProductsToLastOrderAsync();

            HideLoadingOverlay();

            btnAddToLastOrder.Enabled = true;

            // A null result counts as a failure. The fallback message is replaced by the server's
            // error when one is given, and the cart is reloaded so the screen is rebuilt after the
            // failed attempt.
            if (result != null && result.success)
            {
                Intent goToUpdatedOrder = new Intent(ParentActivity, typeof(OrderUpdatedActivity));
                StartActivity(goToUpdatedOrder);
            }
            else
            {
                var error = "Can't add products to last order";
                if (result != null && !string.IsNullOrEmpty(result.error))
                {
                    error = result.error;
                }

                DialogHelper.ShowNormalDialog(Context, error);

                reloadCart();
            }
        }

        async Task lastMinuteOrderUpdate()
        {
            ShowLoadingOverlay();

            var result = await ClientShoppingCartViewModel.Instance.LastMinuteUpdateOrderAsync();

            HideLoadingOverlay();

            if (result != null && result.success)
            {
                // The order id must be read before the editor below resets KEY_UPDATEORDERID to 0,
                // because it is passed on to OrderUpdatedActivity as the OrderId extra; the mode
                // flag is cleared because the update succeeded.
                ISharedPreferences pref = ParentActivity.ApplicationContext.GetSharedPreferences("pref", FileCreationMode.Private);
                int orderID = pref.GetInt(ApiUrl.KEY_UPDATEORDERID, 0);

                ISharedPreferencesEditor editor = pref.Edit();
                editor.PutBoolean(ApiUrl.KEY_ISORDERUPDATEMODE, false);
                editor.PutInt(ApiUrl.KEY_UPDATEORDERID, 0);
                editor.Commit();

                Intent goToUpdatedOrder = new Intent(ParentActivity, typeof(OrderUpdatedActivity));
                goToUpdatedOrder.PutExtra("OrderId", orderID);
                StartActivity(goToUpdatedOrder);
            }
            else
            {
                var error = "Your last order can no longer be updated. Please start a new order";
                if (result != null && !string.IsNullOrEmpty(result.error))
                {
                    error = result.error;
                }

                // The dialog cannot be cancelled with back or an outside tap, so leaving it goes
                // through the OK handler, which reloads the cart.
                AlertDialog.Builder alert = new AlertDialog.Builder(Context);
                alert.SetCancelable(false).SetMessage(StringHelper.GetHtml(string.Format("<font color='#black'>{0}</font>", error)));
                alert.SetNegativeButton("OK", (a, b) => { 
                    reloadCart();
                    // The error text is matched case-insensitively. For example, "Selected time
                    // slot is no longer available" contains both words, so after the reload the
                    // delivery slot screen opens for the user to pick another slot.
                    if (error.ToLower().Contains("time") || error.ToLower().Contains("slot"))
                    {
                        gotoDeliverOn();
                    }                    
                });

                Dialog dialog = alert.Create();
                dialog.Show();
            }
        }

        async Task lastMinuteCancelOrderUpdate()
        {
            // The stored update mode and order id are cleared before the cart is checked, so the
            // preferences leave update mode even when the cart model is not in update mode and no
            // server call is made.
            ISharedPreferences pref = ParentActivity.ApplicationContext.GetSharedPreferences("pref", FileCreationMode.Private);

            ISharedPreferencesEditor editor = pref.Edit();
            editor.PutBoolean(ApiUrl.KEY_ISORDERUPDATEMODE, false);
            editor.PutInt(ApiUrl.KEY_UPDATEORDERID, 0);
            editor.Commit();

            if (_cart.CartRenderModel.cart.IsOrderUpdateMode)
            {
                ShowLoadingOverlay();

                btnCancelUpdateOrder.Enabled = false;

                var result = await _cart.LastMinuteOrderCancelUpdateAsync();

                // The view model is refreshed first, and the fragment's UpdateData then rebuilds
                // the grid from that data before the hosting activity is closed.
                await _cart.UpdateData();
                UpdateData();

                btnCancelUpdateOrder.Enabled = true;

                HideLoadingOverlay();

                ParentActivity.Finish();
            }
        }

        async void updateOrder()
        {
            ShowLoadingOverlay();

            btnUpdateOrder.Enabled = false;

            // The status is revalidated and the cart refreshed before the check below, so an order
            // that can no longer be updated falls into the else branch instead of being submitted.
            await _cart.ValidateOrderUpdateStatus();

            await _cart.UpdateData();
            UpdateData();

            if (_cart.CartRenderModel != null && _cart.CartRenderModel.cart != null && _cart.CartRenderModel.cart.IsOrderUpdateMode)
            {
                await lastMinuteOrderUpdate();
                btnUpdateOrder.Enabled = true;
            }
            else
            {
                // The button stays disabled with the disabled background here; a later
                // checkContinue can enable it again when the price and delivery conditions hold.
                btnUpdateOrder.Enabled = false;
                btnUpdateOrder.SetBackgroundResource(Resource.Drawable.btn_disabled);
            }

            HideLoadingOverlay();
        }

        private void setLayoutUpdateTimer()
        {
            // Fires once after 300 ms, because OnCountDown stops it on the first tick.
            countDownTimer = new Timer();
            countDownTimer.Interval = 300;
            countDownTimer.Elapsed += OnCountDown;
            countDownTimer.Start();
        }
        private void OnCountDown(Object sender, ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread-pool thread rather than the UI thread, so the loaded
            // flag and the layout handler are changed on the UI thread.
            countDownTimer.Elapsed -= OnCountDown;
            countDownTimer.Stop();

            ParentActivity.RunOnUiThread(() =>
            {
                isCartLoaded = true;
                rootView.ViewTreeObserver.GlobalLayout -= Vto_GlobalLayout;
            });
        }

        /// <summary>
        /// Each call first hides checkout and both last-order containers, then shows one action by
        /// priority: order-update mode first, then the option to add products to the last order,
        /// then plain checkout.
        /// </summary>
        void checkButtonsVisibility()
        {
            if (_cart == null)
            {
                return;
            }

            Dictionary<string, List<ClientShoppingCartItem>> sectionItems = _cart.GetSortedShoppingCartItemSections();

            btnCheckout.Visibility = ViewStates.Gone;
            addToLastOrder.Visibility = ViewStates.Gone;
            lastMinOrderUpdate.Visibility = ViewStates.Gone;

            // An empty cart shows the message and leaves checkout Invisible rather than Gone, so
            // the button keeps its space in the layout while hidden; the later branches are
            // skipped.
            if (sectionItems.Count == 0)
            {
                showErrorMessage("Your cart is empty");

                btnCheckout.Visibility = ViewStates.Invisible;

                return;
            }
            else
            {
                // An empty string hides the error label.
                showErrorMessage("");
            }

            // In update mode the coupon box is read-only: the apply row, prompt and status are
            // hidden, and an applied code is listed with its remove button hidden, so the coupon
            // cannot be changed while an order is being updated.
            if (_cart.CartRenderModel.cart.IsOrderUpdateMode)
            {
                lastMinOrderUpdate.Visibility = ViewStates.Visible;
                couponLayout.Visibility = ViewStates.Visible;
                applyLayout.Visibility = ViewStates.Gone;

                txtHaveCoupon.Visibility = ViewStates.Gone;
                txtCouponStatus.Visibility = ViewStates.Gone;

                if (string.IsNullOrEmpty(_cart.CartRenderModel.cart.CustomerCouponCode))
                {
                    removeCouponLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    txtApplyStatus.Text = string.Format("Applied coupon - {0}", _cart.CartRenderModel.cart.CustomerCouponCode);

                    btnRemoveCoupon.Visibility = ViewStates.Gone;
                    removeCouponLayout.Visibility = ViewStates.Visible;
                }
            }
            else if (_cart.CartRenderModel.cart.CanAddMoreProducts)
            {
                // show 'Add to your last Minimum Order'
                addToLastOrder.Visibility = ViewStates.Visible;
            }
            else
            {
                btnCheckout.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Rebuilds the whole screen from the view model's current data without fetching from the
        /// server itself; callers that need fresh data await _cart.UpdateData() first, as
        /// reloadCart does.
        /// </summary>
        public void UpdateData()
        {
            try
            {

                // Totals must be recalculated before summaryCalculationModel is read below.
                _cart.PrepareCalculationsModel();

                cartAdapter.ClearSections();

                var sectionItems = _cart.GetSortedShoppingCartItemSections();

                foreach (var sectionItem in sectionItems)
                {
                    var cartItems = sectionItem.Value;

                    // Each section gets its own list adapter with this fragment as the listener,
                    // added to the outer adapter under the section key.
                    CartListItemAdapter sectionAdapter = new CartListItemAdapter(ParentActivity, Resource.Layout.grid_shopping_cart_item, cartItems, this);
                    cartAdapter.AddSection(sectionItem.Key, sectionAdapter);
                }

                // Reassigning the adapter makes the grid rebind to the refilled sections.
                gridShoppingCart.Adapter = cartAdapter;


                updateGridShoppingCart(sectionItems);

                // The custom format treats $ as a literal character, so a subtotal of 12.5 shows
                // as "$12.50" and 1234.5 as "$1234.50", with no thousands separator.
                txtSubTotalValue.Text = $"{_cart.summaryCalculationModel.CartSubtotal:$0.00}";
                txtSubTotalMinDesc.Text = string.Format(subTotalMinDescriptionFormat, _cart.summaryCalculationModel.MinSubtotal);

                PriceCalculationService priceCalcService = new PriceCalculationService(_cart.CartRenderModel);
                isEnoughPrice = priceCalcService.HasMinSubtotal;

                // The delivery labels and checkContinue run last, after isEnoughPrice is set,
                // because checkContinue needs that flag to enable or disable the buttons.
                UpdateCartWithDelivery();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CartFragment.updateData");
            }
        }

        /// <summary>
        /// Public entry point that lets callers outside the fragment start the last-minute update;
        /// because it is async void, callers cannot await its completion.
        /// </summary>
        public async void LastOrderUpdate()
        {
            await lastMinuteOrderUpdate();
        }
        #endregion

        #region Cart Delegate
        /// <summary>
        /// Forwards the event's error string; the sender is not used.
        /// </summary>
        void Cart_ServerCartItemUpdated(object sender, string error)
        {
            OnServerCartItemUpdated(error);
        }

        /// <summary>
        /// ClearTop together with SingleTop returns to an existing MainActivity in the task and
        /// closes the activities above it, instead of starting another copy.
        /// </summary>
        void OnCartEmptyAndContinued(object sender, EventArgs e)
        {
            Intent goToMainView = new Intent(ParentActivity, typeof(MainActivity));
            goToMainView.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            StartActivity(goToMainView);
        }
        /// <summary>
        /// Called by the item adapters after an item edit. It only recalculates totals and updates
        /// the subtotal label, so the grid, isEnoughPrice and the button states stay as they were
        /// until the next UpdateData. The work is posted to the UI thread so the label can be
        /// changed whatever thread the call comes from.
        /// </summary>
        public void OnCartItemChanged()
        {
            ParentActivity.RunOnUiThread(() =>
            {
                try
                {
                    _cart.PrepareCalculationsModel();

                    txtSubTotalValue.Text = $"{_cart.summaryCalculationModel.CartSubtotal:$0.00}";
                }
                catch (Exception ex)
                {
                    DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CartFragment.OnCartItemChanged");
                }
            });
        }

        /// <summary>
        /// An empty error means the screen is rebuilt from the view model as it is. A non-empty
        /// error is shown and triggers a full reload through reloadCart.
        /// </summary>
        public void OnServerCartItemUpdated(string error)
        {
            ParentActivity.RunOnUiThread(() =>
            {
                showErrorMessage(error);
                if (string.IsNullOrEmpty(error))
                {
                    UpdateData();
                }
                else
                {
                    reloadCart();
                }
            });
        }

        /// <summary>
        /// Null or empty text hides the label; any other text shows it.
        /// </summary>
        void showErrorMessage(string error)
        {
            txtError.Text = error;

            if (string.IsNullOrEmpty(error))
            {
                txtError.Visibility = ViewStates.Gone;
            }
            else
            {
                txtError.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Adds extra pixel height for items whose names contain "option" or are long, then has
        /// UIHelper size the grid from that extra height and a per-item height. For example, a
        /// "Pizza with options" item adds 300, and an 85-character name without "option" adds 20
        /// plus 30, so 50.
        /// </summary>
        void updateGridShoppingCart(Dictionary<string, List<ClientShoppingCartItem>> sections)
        {
            try
            {
                var height = 0;
                foreach (var k in sections.Keys)
                {
                    foreach (var item in sections[k])
                    {
                        if (!string.IsNullOrEmpty(item.productName))
                        {
                            if (item.productName.ToLower().Contains("option"))
                            {
                                height += 300;
                            }

                            if (item.productName.Length > 50)
                            {
                                height += 20;
                            }
                            if (item.productName.Length > 80)
                            {
                                height += 30;
                            }
                        }
                    }
                }

                Configuration configuration = Resources.Configuration;

                // Devices whose smallest width is at most 320 dp use the
                // cart_item_height_new_layout_normal dimension; all others use
                // cart_item_height_new_layout.
                if (configuration != null && configuration.SmallestScreenWidthDp <= 320)
                {
                    UIHelper.SetListViewHeightBasedOnChildren(gridShoppingCart, height, (int)ParentActivity.Resources.GetDimension(Resource.Dimension.cart_item_height_new_layout_normal));

                }
                else
                {
                    UIHelper.SetListViewHeightBasedOnChildren(gridShoppingCart, height, (int)ParentActivity.Resources.GetDimension(Resource.Dimension.cart_item_height_new_layout));
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CartFragment.updateGridShoppingCart");
            }
        }

        /// <summary>
        /// This method is async void, so callers such as UpdateData and OnResume continue before
        /// the delivery settings arrive; the labels and checkContinue are updated only after the
        /// await.
        /// </summary>
        public async void UpdateCartWithDelivery()
        {
            try
            {
                txtDeliverWeek.Visibility = ViewStates.Gone;
                await DeliveryViewModel.Instance.GetDeliverySettingsWithPreValues();

                DeliverySettingsModel model = DeliveryViewModel.Instance.DeliverySettingsModel;
                // Delivery settings with a date take priority. Without them, the order's own
                // delivery state is shown in order-update mode, and default texts are shown
                // otherwise. If there is neither a date nor a cart model, the labels are left
                // unchanged.
                if (model != null && !string.IsNullOrEmpty(model.DeliveryDate))
                {
                    txtDeliverTitle.Text = model.GetDeliveryOnTitleText().Trim();
                    txtDeliverOnValue.TextFormatted = StringHelper.GetHtml(model.GetDeliveryOnDateTimeText(false));
                    if (!string.IsNullOrEmpty(model.SelectedPeriodWeek))
                    {
                        txtDeliverWeek.Visibility = ViewStates.Visible;
                    }
                }
                else if (_cart.CartRenderModel != null && _cart.CartRenderModel.cart != null)
                {
                    ClientShoppingCart cart = _cart.CartRenderModel.cart;
                    if (cart != null && cart.IsOrderUpdateMode && cart.OrderState != null)
                    {
                        txtDeliverTitle.Text = cart.OrderState.GetDeliveryOnTitleText();
                        txtDeliverOnValue.Text = cart.OrderState.GetDeliveryOn();
                    }
                    else
                    {
                        txtDeliverTitle.Text = TextHelper.DeliverOnTitleDefault;
                        txtDeliverOnValue.Text = TextHelper.DeliverOnValueDefault;
                    }
                }
                
                // Set after any of these branches, so once this method completes without an
                // exception the checkout gate depends only on the price check.
                isDeliverDateSet = true;
                checkContinue();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CartFragment.UpdateCartWithDelivery");
            }
        }

        /// <summary>
        /// The checkout, second checkout and update buttons are enabled only when both
        /// isEnoughPrice and isDeliverDateSet are true. Otherwise they get the disabled background
        /// and the minimum subtotal note appears.
        /// </summary>
        void checkContinue()
        {
            try
            {
                checkButtonsVisibility();
                if (isEnoughPrice && isDeliverDateSet)
                {
                    Color color = GraphicsHelper.GetThemeColor(ParentActivity, Resource.Attribute.colorPrimary);
                    btnCheckout.Enabled = true;
                    btnCheckout.SetBackgroundColor(color);

                    btnCheckout2.Enabled = true;
                    btnCheckout2.SetBackgroundColor(color);

                    btnUpdateOrder.Enabled = true;
                    btnUpdateOrder.SetBackgroundColor(color);

                    txtSubTotalMinDesc.Visibility = ViewStates.Gone;
                }
                else
                {
                    btnCheckout.Enabled = false;
                    btnCheckout.SetBackgroundResource(Resource.Drawable.btn_disabled);

                    btnCheckout2.Enabled = false;
                    btnCheckout2.SetBackgroundResource(Resource.Drawable.btn_disabled);

                    btnUpdateOrder.Enabled = false;
                    btnUpdateOrder.SetBackgroundResource(Resource.Drawable.btn_disabled);

                    txtSubTotalMinDesc.Visibility = ViewStates.Visible;
                }

                // When more specials are required, the amount is formatted into the template; for
                // example, 7.5 fills the {0} slot as "$7.50".
                if (_cart != null && _cart.summaryCalculationModel.isMoreSpecialsRequired)
                {
                    decimal moreSpecialsRequired = _cart.summaryCalculationModel.MoreSpecialsRequired;
                    txtTotalDescription.Text = string.Format(moreNoneSpecialsTemplate, $"{moreSpecialsRequired:$0.00}");
                    txtTotalDescription.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtTotalDescription.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CartFragment.checkContinue");
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Keeps the scroll view at the top during the layout passes right after the view is
        /// created; once isCartLoaded is true it does nothing.
        /// </summary>
        private void Vto_GlobalLayout(object sender, System.EventArgs e)
        {
            if (isCartLoaded)
            {
                return;
            }

            SclContent.ScrollTo(0, 0);
        }

        async void applyDiscountCoupon()
        {
            try
            {
                txtCouponStatus.Text = "";
                txtCouponStatus.Visibility = ViewStates.Visible;

                // An empty code is rejected locally without a server call.
                if (string.IsNullOrEmpty(etCoupon.Text))
                {
                    txtCouponStatus.Text = "Invalid coupon code";
                    return;
                }

                ShowLoadingOverlay();

                // A null or empty message from the view model means the coupon was accepted.
                var errMessage = await _cart.ApplyDiscountCoupon(etCoupon.Text);

                HideLoadingOverlay();

                if (string.IsNullOrEmpty(errMessage))
                {
                    // The code is stored on the local cart model so that the cart shows the coupon
                    // as applied without a reload; checkButtonsVisibility reads this field.
                    _cart.CartRenderModel.cart.CustomerCouponCode = etCoupon.Text;
                    txtCouponStatus.Text = "The coupon was applied";
                    txtApplyStatus.Text = string.Format("Applied coupon - {0}", etCoupon.Text);
                    etCoupon.Text = "";

                    removeCouponLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtCouponStatus.Text = errMessage;
                }
            }
            catch (Exception ex)
            {
                // The overlay is hidden here as well, because an exception after
                // ShowLoadingOverlay would otherwise leave it on screen.
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CartVC.applyDiscountCoupon");
            }
        }

        async void removeDiscountCoupon()
        {
            try
            {
                ShowLoadingOverlay();

                bool isSucceed = false;
                var result = await _cart.RemoveDiscountCoupon();

                isSucceed = result;

                HideLoadingOverlay();

                if (isSucceed)
                {
                    // Clearing the code on the local cart model keeps checkButtonsVisibility and
                    // initControls from showing the removed coupon without a reload.
                    _cart.CartRenderModel.cart.CustomerCouponCode = string.Empty;
                    txtCouponStatus.Text = "The coupon has been removed";
                    txtApplyStatus.Text = "";
                    etCoupon.Text = "";

                    removeCouponLayout.Visibility = ViewStates.Gone;

                }
                else
                {
                    txtCouponStatus.Text = "you can't remove the discount coupon now. please try again later";
                }
            }
            catch (Exception ex)
            {
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CartVC.removeDiscountCoupon");
            }
        }

        void gotoDeliverOn()
        {
            try
            {
                Intent newActivity = new Intent(ParentActivity, typeof(DeliverOnActivity));
                // The activity is started through the parent activity, so the DeliverOn result is
                // delivered to that activity's OnActivityResult rather than to this fragment.
                ParentActivity.StartActivityForResult(newActivity, (int)ActivityResult.DeliverOn);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CartVC.gotoDeliverOn");
            }
        }

        async void gotoCheckout()
        {
            ShowLoadingOverlay();

            // A non-empty warning is shown instead of opening checkout, so the user has to tap
            // again after dealing with it.
            var warningMessage = await _cart.CheckCartWarnings();

            HideLoadingOverlay();

            if (string.IsNullOrEmpty(warningMessage))
            {
                Intent goToCheckout = new Intent(ParentActivity, typeof(CheckoutActivity));
                StartActivity(goToCheckout);
            }
            else
            {
                DialogHelper.ShowNormalDialog(Context, warningMessage);
            }
        }

        async void reloadCart()
        {
            ShowLoadingOverlay();

            // In update mode the order's status is revalidated before the view model is refreshed,
            // so the rebuilt screen reflects whether the order can still be updated; UpdateData
            // then redraws everything.
            if (_cart.CartRenderModel.cart.IsOrderUpdateMode)
            {
                await _cart.ValidateOrderUpdateStatus();
            }

            await _cart.UpdateData();
            UpdateData();

            HideLoadingOverlay();
        }
        #endregion
    }
}
