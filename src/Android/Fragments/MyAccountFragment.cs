/*
 * Runs an account screen whose top bar of section buttons, each with an active-line indicator,
 * selects which child fragment fills a content container. A button click stores the section in
 * SelectedInformationType and calls ChangeInformationFragment, which hides all indicators, shows
 * the chosen one, builds the matching fragment and replaces the container's content. OnCreateView
 * binds the controls and then starts syncStoreAccount, which loads store account data and later
 * resizes the top bar and may reveal the store account tab. resetButtonsStatus reads
 * _storeAccountViewModel, which syncStoreAccount assigns before its first await, so it is set once
 * OnCreateView returns. The public fields let the host preselect a section and a specific order.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using Exception = System.Exception;
using QUARENEX.Mobiles.Android.Activities;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class MyAccountFragment : BaseFragment
    {
        /// <summary>
        /// The section currently shown; each button handler compares against it so tapping the
        /// active tab does not rebuild its fragment.
        /// </summary>
        public Enums.AccountInformationType SelectedInformationType;
        /// <summary>
        /// Copied into the next YourOrdersFragment and then cleared, so it applies to one fragment
        /// only.
        /// </summary>
        public bool ShowSpecificOrder;
        /// <summary>
        /// Copied into each YourOrdersFragment and never cleared here.
        /// </summary>
        public int UpdatedOrderId;

        public RelativeLayout rlSubscriptions;
        public RelativeLayout rlStoreAccount;
        public LinearLayout llMyaccountTopBar;

        private Button btnCustomerInformation;
        private Button btnAddresses;
        private Button btnCreditDebitCards;
        private Button btnYourOrders;
        private Button btnChangePassword;
        private Button btnViewSubscription;
        private Button btnStoreAccount;

        private RelativeLayout customerInformationActiveLine;
        private RelativeLayout addressesActiveLine;
        private RelativeLayout creditDebitCardsActiveLine;
        private RelativeLayout yourOrdersActiveLine;
        private RelativeLayout changePasswordActiveLine;
        private RelativeLayout viewSubscriptionActiveLine;
        private RelativeLayout storeAccountActiveLine;
        /// <summary>
        /// Assigned in syncStoreAccount and dereferenced by resetButtonsStatus, so
        /// ChangeInformationFragment depends on it being set.
        /// </summary>
        private StoreAccountViewModel _storeAccountViewModel;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.account_fragment, container, false);

            initControls(view);
            // syncStoreAccount is async void: it returns at its first await, and the tab
            // visibility and weight changes happen when the data arrives, with failures caught
            // inside it.
            syncStoreAccount();
            return view;
        }

        private void initControls(View view)
        {
            try
            {
                btnCustomerInformation = view.FindViewById<Button>(Resource.Id.btnCustomerInformation);
                btnAddresses = view.FindViewById<Button>(Resource.Id.btnAddresses);
                btnCreditDebitCards = view.FindViewById<Button>(Resource.Id.btnCreditDebitCards);
                btnYourOrders = view.FindViewById<Button>(Resource.Id.btnYourOrders);
                btnChangePassword = view.FindViewById<Button>(Resource.Id.btnChangePassword);
                btnViewSubscription = view.FindViewById<Button>(Resource.Id.btnViewSubscription);
                btnStoreAccount = view.FindViewById<Button>(Resource.Id.btnStoreAccount);

                customerInformationActiveLine = view.FindViewById<RelativeLayout>(Resource.Id.customerInformationActiveLine);
                addressesActiveLine = view.FindViewById<RelativeLayout>(Resource.Id.addressesActiveLine);
                creditDebitCardsActiveLine = view.FindViewById<RelativeLayout>(Resource.Id.creditDebitCardsActiveLine);
                yourOrdersActiveLine = view.FindViewById<RelativeLayout>(Resource.Id.yourOrdersActiveLine);
                changePasswordActiveLine = view.FindViewById<RelativeLayout>(Resource.Id.changePasswordActiveLine);
                viewSubscriptionActiveLine = view.FindViewById<RelativeLayout>(Resource.Id.viewSubscriptionActiveLine);

                rlSubscriptions = view.FindViewById<RelativeLayout>(Resource.Id.rlSubscriptions);
                llMyaccountTopBar = view.FindViewById<LinearLayout>(Resource.Id.llMyAccountTopBar);
                // The initial weight is one per visible tab, 5 base tabs plus subscriptions;
                // syncStoreAccount recomputes it once store account data is known.
                llMyaccountTopBar.WeightSum = CustomThemes.Instance.ShowSubscriptions ? 6 : 5;  
               
                if (CustomThemes.Instance.ShowSubscriptions)
                    rlSubscriptions.Visibility = ViewStates.Visible;
                else
                    rlSubscriptions.Visibility = ViewStates.Gone;

                storeAccountActiveLine = view.FindViewById<RelativeLayout>(Resource.Id.storeAccountActiveLine);
                rlStoreAccount = view.FindViewById<RelativeLayout>(Resource.Id.rlStoreAccount);
                // The store account tab starts hidden and only syncStoreAccount can reveal it.
                rlStoreAccount.Visibility = ViewStates.Gone;

                btnCustomerInformation.Click += BtnCustomerInformation_Click;
                btnAddresses.Click += BtnAddresses_Click;
                btnCreditDebitCards.Click += BtnCreditDebitCards_Click;
                btnYourOrders.Click += BtnYourOrders_Click;
                btnChangePassword.Click += BtnChangePassword_Click;
                btnViewSubscription.Click += BtnViewSubscription_Click;
                btnStoreAccount.Click += BtnStoreAccount_Click;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "MyAccountFragment.initControls");
            }
        }

        /// <summary>
        /// All seven button handlers share this shape: skip if the section is already selected,
        /// otherwise record it and swap the content fragment.
        /// </summary>
        void BtnCustomerInformation_Click(object sender, System.EventArgs e)
        {
            if (SelectedInformationType == Enums.AccountInformationType.CustomerInformation)
                return;

            SelectedInformationType = Enums.AccountInformationType.CustomerInformation;

            ChangeInformationFragment();
        }

        void BtnAddresses_Click(object sender, System.EventArgs e)
        {
            if (SelectedInformationType == Enums.AccountInformationType.Addresses)
                return;

            SelectedInformationType = Enums.AccountInformationType.Addresses;

            ChangeInformationFragment();
        }

        void BtnCreditDebitCards_Click(object sender, System.EventArgs e)
        {
            if (SelectedInformationType == Enums.AccountInformationType.CreditDebitCards)
                return;

            SelectedInformationType = Enums.AccountInformationType.CreditDebitCards;

            ChangeInformationFragment();
        }

        void BtnYourOrders_Click(object sender, System.EventArgs e)
        {
            if (SelectedInformationType == Enums.AccountInformationType.YourOrders)
                return;

            SelectedInformationType = Enums.AccountInformationType.YourOrders;

            ChangeInformationFragment();
        }

        void BtnChangePassword_Click(object sender, System.EventArgs e)
        {
            if (SelectedInformationType == Enums.AccountInformationType.ChangePassword)
                return;

            SelectedInformationType = Enums.AccountInformationType.ChangePassword;

            ChangeInformationFragment();
        }

        void BtnViewSubscription_Click(object sender, System.EventArgs e)
        {
            if (SelectedInformationType == Enums.AccountInformationType.ViewSubscription)
                return;

            SelectedInformationType = Enums.AccountInformationType.ViewSubscription;

            ChangeInformationFragment();
        }

        void BtnStoreAccount_Click(object sender, System.EventArgs e)
        {
            if (SelectedInformationType == Enums.AccountInformationType.StoreAccount)
                return;

            SelectedInformationType = Enums.AccountInformationType.StoreAccount;

            ChangeInformationFragment();
        }

        /// <summary>
        /// Public so the host can set SelectedInformationType, and the order fields, then show that
        /// section directly.
        /// </summary>
        public void ChangeInformationFragment()
        {
            try
            {
                // Clearing every indicator first leaves exactly the selected section's line
                // visible after the switch.
                resetButtonsStatus();

                Fragment fragment = null;
                // A section with no matching case leaves fragment null.
                switch (SelectedInformationType)
                {
                    case Enums.AccountInformationType.CustomerInformation:
                        customerInformationActiveLine.Visibility = ViewStates.Visible;

                        fragment = new CustomerInformationFragment();
                        break;
                    case Enums.AccountInformationType.Addresses:
                        addressesActiveLine.Visibility = ViewStates.Visible;

                        fragment = new AddressesFragment();
                        break;
                    case Enums.AccountInformationType.CreditDebitCards:
                        creditDebitCardsActiveLine.Visibility = ViewStates.Visible;

                        fragment = new CreditDebitCardsFragment();
                        break;
                    case Enums.AccountInformationType.YourOrders:
                        yourOrdersActiveLine.Visibility = ViewStates.Visible;

                        fragment = new YourOrdersFragment();
                        ((YourOrdersFragment)fragment).ShowSpecificOrder = ShowSpecificOrder;
                        ((YourOrdersFragment)fragment).UpdatedOrderId = UpdatedOrderId;

                        // Clearing the flag after it is copied means later visits to Your Orders
                        // start without the specific-order request.
                        ShowSpecificOrder = false;
                        break;
                    case Enums.AccountInformationType.ChangePassword:
                        changePasswordActiveLine.Visibility = ViewStates.Visible;

                        fragment = new ChangePasswordFragment();
                        break;
                    case Enums.AccountInformationType.ViewSubscription:
                        viewSubscriptionActiveLine.Visibility = ViewStates.Visible;

                        fragment = new ViewSubscriptionsFragment();
                        break;
                    case Enums.AccountInformationType.StoreAccount:
                        storeAccountActiveLine.Visibility = ViewStates.Visible;
                        fragment = new StoreAccountFragment();
                        break;
                }
                ((MyAccountActivity)Activity).UnBindEvent();
                // The transaction goes through the parent activity's SupportFragmentManager, and
                // the child fragment replaces whatever is in accountFragmentContent.
                var fragmentTransaction = ParentActivity.SupportFragmentManager.BeginTransaction();
                fragmentTransaction.Replace(Resource.Id.accountFragmentContent, fragment);
                // Commit schedules the replacement on the main thread rather than performing it
                // immediately.
                fragmentTransaction.Commit();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "MyAccountFragment.ChangeInformationFragment");
            }
        }

        /// <summary>
        /// Invisible keeps a hidden indicator's space in the bar, while Gone removes it, so
        /// disabled tabs do not leave gaps.
        /// </summary>
        private void resetButtonsStatus()
        {
            customerInformationActiveLine.Visibility = ViewStates.Invisible;
            addressesActiveLine.Visibility = ViewStates.Invisible;
            creditDebitCardsActiveLine.Visibility = ViewStates.Invisible;
            yourOrdersActiveLine.Visibility = ViewStates.Invisible;
            changePasswordActiveLine.Visibility = ViewStates.Invisible;
            if (CustomThemes.Instance.ShowSubscriptions)
                viewSubscriptionActiveLine.Visibility = ViewStates.Invisible;
            else
                viewSubscriptionActiveLine.Visibility = ViewStates.Gone;

            // Throws if syncStoreAccount has not yet assigned _storeAccountViewModel; the
            // exception surfaces through ChangeInformationFragment's catch.
            if (_storeAccountViewModel.AllowStoreAccount)
                storeAccountActiveLine.Visibility = ViewStates.Invisible;
            else
                storeAccountActiveLine.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// async void, so callers cannot await it; the view model field is assigned synchronously
        /// before the await.
        /// </summary>
        private async void syncStoreAccount()
        {
            try
            {
                _storeAccountViewModel = StoreAccountViewModel.Instance;
                await _storeAccountViewModel.GetStoreAccountData();
                // Weight starts at 5 base tabs and gains one each for store account and
                // subscriptions: both enabled gives 7, subscriptions only gives 6 as in
                // initControls.
                var length = 5;
                if (_storeAccountViewModel.AllowStoreAccount)
                {
                    length = length + 1;
                    // The store account tab is only ever shown here, never hidden again.
                    rlStoreAccount.Visibility = ViewStates.Visible;
                }
                if (CustomThemes.Instance.ShowSubscriptions)
                {
                    length = length + 1;
                }
                llMyaccountTopBar.WeightSum = length;
            }
            catch (Exception ex)
            {
                // This catch also receives exceptions thrown after the await, since they would
                // otherwise escape an async void method.
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "MyAccountFragment.syncStoreAccount");
            }
        }
    }
}
