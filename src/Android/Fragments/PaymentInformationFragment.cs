/*
 * Runs the checkout payment step. The user picks a saved card from a spinner or fills in a new
 * card in a child fragment, and picks a billing address or enters a new one in two more child
 * fragments. initControls locates the child fragments when the view is created. SyncData must be
 * called afterwards, because it sets the checkout view model that the spinner handler, the cancel
 * handler and confirmPayment read. The isNewCard and isNewAddress flags decide whether the single
 * Continue button or the Save/Cancel row is shown. Both buttons go through confirmPayment, which
 * saves through the view model and opens order confirmation on success.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Android.Activities;
using Android.Content.PM;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Models.DTO;
using Android.Text;
using System.Globalization;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class PaymentInformationFragment : BaseFragment
    {
        /// <summary>
        /// Null until SyncData runs; handlers that use it before then throw and end up in their
        /// catch blocks.
        /// </summary>
        private CheckoutViewModel _checkoutViewModel;
        private MyAccountViewModel _accountViewModel;
        private StoreAccountViewModel _storeAccountViewModel;

        private NewCardFragment newCardFragment;
        private SelectAddressFragment selectAddressFragment;
        private NewAddressFragment newAddressFragment;

        private TextView txtError;
        private Spinner spnCards;
        private LinearLayout continueButtonsLayout;
        private Button btnCancel;
        private Button btnSavePaymentInformation;
        private Button btnContinue;


        //Credit Limit
        private LinearLayout storeAccountLayout;
        private TextView txtBalance;
        private TextView txtCreditLimit;
        private TextView txtAvailableCredit;
        private LinearLayout layoutCreditLimit;
        private LinearLayout layoutAvailableCredit;

        /// <summary>
        /// True while the new-card or new-address form is open; updateContinueButtons reads both
        /// flags.
        /// </summary>
        private bool isNewCard = false;
        private bool isNewAddress = false;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var rootView = inflater.Inflate(Resource.Layout.PaymentInformationFragment, container, false);
            initControls(rootView);
            return rootView;
        }

        //Methodes
        private void initControls(View view)
        {
            try
            {
                //Loading Overlay
                LoadingOverlay = view.FindViewById(Resource.Id.overlay_loading);

                // Main Content
                SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.scrollContent);
                SclContent.ScrollEventHandler += SclContent_ScrollChange;
                InitClearFocus();

                //Movetop
                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btnMoveTop);
                BtnMoveTop.Click += BtnMoveTop_Click;

                // Each child fragment must be declared in the layout under its id. If one is
                // missing or of another type, the `as` cast yields null, the next line throws, and
                // the rest of the setup is skipped.
                newCardFragment = ChildFragmentManager.FindFragmentById(Resource.Id.newCardFragment) as NewCardFragment;
                newCardFragment.View.Visibility = ViewStates.Gone;
                newCardFragment.OnCardCallStarted += OnCardCallStarted;

                newAddressFragment = ChildFragmentManager.FindFragmentById(Resource.Id.newAddressFragment) as NewAddressFragment;
                newAddressFragment.View.Visibility = ViewStates.Gone;
                newAddressFragment.OnAddressCallStarted += OnAddressCallStarted;

                selectAddressFragment = ChildFragmentManager.FindFragmentById(Resource.Id.selectAddressFragment) as SelectAddressFragment;
                // The screen type is set before SyncData, so the address list loads for checkout
                // billing.
                selectAddressFragment.ParentScreenType = DeliveryScreenType.CheckoutBilling;
                selectAddressFragment.OnAddressSelected += OnAddressSelected;
                selectAddressFragment.SyncData();
                // The forms start hidden and the address selector starts visible.
                selectAddressFragment.View.Visibility = ViewStates.Visible;

                spnCards = view.FindViewById<Spinner>(Resource.Id.spnCards);
                spnCards.ItemSelected += SpnCards_ItemSelected;

                txtError = view.FindViewById<TextView>(Resource.Id.txtError);
                txtError.Text = "";

                continueButtonsLayout = view.FindViewById<LinearLayout>(Resource.Id.layContinueButtons);
                // The starting state matches both flags being false: Continue is shown and the
                // Save/Cancel row is hidden.
                continueButtonsLayout.Visibility = ViewStates.Gone;

                btnCancel = view.FindViewById<Button>(Resource.Id.btnCancel);
                btnCancel.Click += btnCancel_Click;

                btnSavePaymentInformation = view.FindViewById<Button>(Resource.Id.btnSavePaymentInformation);
                btnSavePaymentInformation.Click += btnSavePaymentInformation_Click;

                btnContinue = view.FindViewById<Button>(Resource.Id.btnContinue);
                btnContinue.Visibility = ViewStates.Visible;
                btnContinue.Click += BtnContinue_Click;

                txtBalance = view.FindViewById<TextView>(Resource.Id.txtBalance);
                txtCreditLimit = view.FindViewById<TextView>(Resource.Id.txtCreditLimit);
                txtAvailableCredit = view.FindViewById<TextView>(Resource.Id.txtAvailableCredit);
                storeAccountLayout = view.FindViewById<LinearLayout>(Resource.Id.storeAccountLayout);
                layoutCreditLimit = view.FindViewById<LinearLayout>(Resource.Id.layoutCreditLimit);
                layoutAvailableCredit = view.FindViewById<LinearLayout>(Resource.Id.layoutAvailableCredit);

            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "PaymentInformationFragment.initControls");
            }
        }

        //Methodes
        public void SyncData(int addressId)
        {
            // Sets the shared view models, preselects a billing address when one is given, starts
            // loading store account data, and fills the card spinner.
            try
            {
                _accountViewModel = MyAccountViewModel.Instance;

                ShowLoadingOverlay();

                _checkoutViewModel = CheckoutViewModel.Instance;

                // Only positive ids preselect; 0 or a negative id leaves the selector's current
                // choice.
                if (addressId > 0)
                {
                    selectAddressFragment.CurrentAddressId = addressId;
                }

                // async void and not awaited, so the finally below hides the overlay as soon as
                // showCards returns, possibly before the account data arrives.
                syncStoreAccountData();

                showCards();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "PaymentInformationFragment.SyncData");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }


        //Credit Limit
        private async void syncStoreAccountData()
        {
            try
            {
                _storeAccountViewModel = StoreAccountViewModel.Instance;
                await _storeAccountViewModel.GetStoreAccountData();
                // The account section is shown only when data was returned and store accounts are
                // allowed; otherwise it is hidden entirely.
                if (_storeAccountViewModel.StoreAccountData != null && _storeAccountViewModel.AllowStoreAccount)
                {
                    storeAccountLayout.Visibility = ViewStates.Visible;
                    txtBalance.Text = _storeAccountViewModel.StoreAccountData.Balance;
                    txtCreditLimit.Text = _storeAccountViewModel.StoreAccountData.CreditLimit;
                    // Available credit is balance plus limit, floored at zero and formatted as US
                    // currency. For example, a balance of -30 and a limit of 100 give "$70.00". A
                    // balance of -150 and a limit of 100 give -50, which is floored to "$0.00".
                    txtAvailableCredit.Text = Math.Max(_storeAccountViewModel.StoreAccountData.BalanceValue + _storeAccountViewModel.StoreAccountData.CreditLimitValue, 0d).ToString("C", CultureInfo.GetCultureInfo("en-US"));
                    // The limit and available-credit rows appear only for a positive limit; with a
                    // limit of 0, only the balance is shown.
                    if (_storeAccountViewModel.StoreAccountData.CreditLimitValue > 0)
                    {
                        layoutCreditLimit.Visibility = ViewStates.Visible;
                        layoutAvailableCredit.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        layoutCreditLimit.Visibility = ViewStates.Gone;
                        layoutAvailableCredit.Visibility = ViewStates.Gone;
                    }

                }
                else
                {
                    storeAccountLayout.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "PaymentInformationFragment.syncStoreAccountData");
            }
        }

        private void SpnCards_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                int count = _checkoutViewModel.CardItems.Count;
                // The last spinner entry opens the new-card form. With 3 items, position 2 opens
                // it; with 0 items, count - 1 is -1 and never matches.
                if (e.Position == count - 1) //Add New Credit Card
                {
                    isNewCard = true;
                    newCardFragment.View.Visibility = ViewStates.Visible;
                    showAddNewCard();
                }
                else
                {
                    isNewCard = false;
                    newCardFragment.View.Visibility = ViewStates.Gone;
                }
                updateContinueButtons();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "PaymentInformationFragment.SpnCards_ItemSelected");
            }
        }

        private void showAddNewCard()
        {
            try
            {
                ShowLoadingOverlay();
                // The edit type is set before the card types, years and months are loaded into the
                // form.
                newCardFragment.UpdateViewsStatus(CardEditType.CreateBillingCard);
                newCardFragment.AddNewCustomerCard(_checkoutViewModel.CreditCardTypes, _checkoutViewModel.ExpireYears, _checkoutViewModel.ExpireMonths);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "PaymentInformationFragment.showAddNewCard");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        private void showCards()
        {
            try
            {
                // Setting the adapter can raise ItemSelected, which needs _checkoutViewModel to be
                // set already, so this runs after SyncData assigns it.
                DeliverOnDropdownListAdapter adapter = new DeliverOnDropdownListAdapter(Activity, _checkoutViewModel.CardItems);
                spnCards.Adapter = adapter;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "PaymentInformationFragment.showCards");
            }
        }


        private void btnCancel_Click(object sender, EventArgs e)
        {
            // If there is only one card item, it is the add-new entry by the spinner rule, so
            // there is nothing to fall back to and the activity closes; a single billing-address
            // item also closes it.
            if (_checkoutViewModel.CardItems.Count == 1 || _checkoutViewModel.BillingAddressItems.Count == 1)
            {
                ParentActivity.Finish();
            }
            else
            {
                // Closes one form per tap, checking the address form first; the card form is
                // closed by a later tap.
                if (newAddressFragment.IsVisible)
                {
                    isNewAddress = false;
                    newAddressFragment.View.Visibility = ViewStates.Gone;
                    selectAddressFragment.SetDefaultSelect();
                }
                else if (newCardFragment.IsVisible)
                {
                    isNewCard = false;
                    newCardFragment.View.Visibility = ViewStates.Gone;
                    // Moving back to the first card raises ItemSelected again if the position
                    // changes, and that handler recomputes the flags as well.
                    spnCards.SetSelection(0);
                }
                updateContinueButtons();
            }
        }

        private void btnSavePaymentInformation_Click(object sender, EventArgs e)
        {
            confirmPayment();
        }

        private void BtnContinue_Click(object sender, EventArgs e)
        {
            confirmPayment();
        }

        /// <summary>
        /// Shared by the Save and Continue buttons. It collects the card and address choices and
        /// the form data, then saves them through the checkout view model.
        /// </summary>
        private async void confirmPayment()
        {
            try
            {
                ShowLoadingOverlay();
                // -1 means nothing was chosen from the existing lists.
                int billingAddressId = -1;
                int creditCardId = -1;


                if (!newCardFragment.IsVisible)
                {
                    // The spinner position is used as an index into CCList only when it is in
                    // range. With 2 cards, position 1 gives the second card's id, and position 2
                    // leaves the id at -1.
                    if (_checkoutViewModel.CustomerCardListModel != null && _checkoutViewModel.CustomerCardListModel.CCList != null && _checkoutViewModel.CustomerCardListModel.CCList.Count > 0 && _checkoutViewModel.CustomerCardListModel.CCList.Count > spnCards.SelectedItemPosition)
                    {
                        creditCardId = _checkoutViewModel.CustomerCardListModel.CCList[spnCards.SelectedItemPosition].Id;
                    }
                }

                if (!newAddressFragment.IsVisible)
                {
                    billingAddressId = selectAddressFragment.SelectedAddressId;
                }

                // Both forms are read whether or not they are visible. A null from either one ends
                // the method here, and the overlay is hidden.
                AddressModel addressModel = newAddressFragment.GetAddressModel();
                ProcessPaymentRequest paymentInfoModel = newCardFragment.GetPaymentInfo();
                if (addressModel == null || paymentInfoModel == null)
                {
                    HideLoadingOverlay();
                    return;
                }

                CheckoutPaymentModel model = new CheckoutPaymentModel();
                model.AddressModel = addressModel;
                model.PaymentInfo = paymentInfoModel;
                model.billingAddressId = billingAddressId;
                model.creditCardId = creditCardId;

                if (model.PaymentInfo == null && creditCardId == -1)
                {
                    return;
                }

                bool result = await _checkoutViewModel.SavePaymentInformation(model);

                if (result)
                {
                    // Checked after the await, because the fragment may have been detached while
                    // saving, and StartActivity needs it to be attached.
                    if (IsAdded)
                    {
                        Intent intent = new Intent(ParentActivity, typeof(ConfirmOrderActivity));
                        StartActivity(intent);
                    }
                }
                else
                {
                    // Shows only the last recorded error; with no errors recorded, a generic
                    // "Error" dialog is shown.
                    if (_checkoutViewModel.OrderPlacedErrors != null && _checkoutViewModel.OrderPlacedErrors.Count > 0)
                    {
                        DialogHelper.ShowNormalDialog(Activity, _checkoutViewModel.OrderPlacedErrors[_checkoutViewModel.OrderPlacedErrors.Count - 1]);
                        return;
                    }

                    DialogHelper.ShowNormalDialog(Activity, "Error");
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "PaymentInformationFragment.confirmPayment");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        private void updateContinueButtons()
        {
            // If either form is open, the Save/Cancel row replaces Continue. For example, opening
            // the new-card form while an existing address is selected still shows Save/Cancel.
            if (isNewCard || isNewAddress)
            {
                continueButtonsLayout.Visibility = ViewStates.Visible;
                btnContinue.Visibility = ViewStates.Gone;
            }
            else
            {
                continueButtonsLayout.Visibility = ViewStates.Gone;
                btnContinue.Visibility = ViewStates.Visible;
            }
        }

        private void OnCardCallStarted(object sender, string e)
        {
            // Shows the overlay when the card fragment reports that its call has started.
            ShowLoadingOverlay();
        }

        private void OnAddressSelected(object sender, SelectedAddressType e)
        {
            try
            {
                // Any other address type changes no visibility here; only the buttons are
                // recomputed.
                switch (e.AddressType)
                {
                    case AddressType.ExistingAddress:
                        isNewAddress = false;
                        newAddressFragment.View.Visibility = ViewStates.Gone;
                        break;
                    case AddressType.NewAddress:
                        isNewAddress = true;
                        newAddressFragment.View.Visibility = ViewStates.Visible;
                        // The new-address data is loaded before the edit type is applied to the
                        // form's views.
                        newAddressFragment.UpdateAddressData(_checkoutViewModel.NewAddressModel);
                        newAddressFragment.UpdateViewsStatus(AddressEditType.CreateBillingAddress);
                        break;
                }
                updateContinueButtons();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "PaymentInformationFragment.OnAddressSelected");
            }
        }

        private void OnAddressCallStarted(object sender, string e)
        {
            ShowLoadingOverlay();
        }

    }
}
