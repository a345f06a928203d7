/*
 * Fills the store-account screen. OnCreateView finds the controls and subscribes to the hosting
 * MyAccountActivity's back events, then syncData fetches the account data from the view model and
 * writes the balance, the credit limit and one list row per transaction. The back handler finishes
 * the activity; OnUnBindBack removes both subscriptions. The host must be a MyAccountActivity, or
 * the cast throws and initControls reports the error.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// The customer's account with the store: balance, credit limit and the transactions.
    /// </summary>
    public class StoreAccountFragment : BaseFragment
    {
        private TextView txtBalance, txtCreditLimit;
        private ListView lstTransactions;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_store_account, container, false);
            initControls(view);
            syncData();

            return view;
        }

        void initControls(View view)
        {
            try
            {
                LoadingOverlay = view.FindViewById<View>(Resource.Id.loadingOverlay);
                txtBalance = view.FindViewById<TextView>(Resource.Id.txtBalance);
                txtCreditLimit = view.FindViewById<TextView>(Resource.Id.txtCreditLimit);
                lstTransactions = view.FindViewById<ListView>(Resource.Id.lstTransactions);

                ((MyAccountActivity)ParentActivity).OnBack += Activity_OnBack;
                ((MyAccountActivity)ParentActivity).OnUnBindBack += Activity_OnUnBindBack;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "StoreAccountFragment.initControls");
            }
        }

        async void syncData()
        {
            try
            {
                ShowLoadingOverlay();
                var data = await StoreAccountViewModel.Instance.GetStoreAccountData();
                // IsAdded is checked after the await because the fragment may have been detached
                // while the request ran. In that case the views are not written, and finally still
                // hides the overlay.
                if (data == null || !IsAdded)
                {
                    return;
                }

                txtBalance.Text = $"Balance: {data.Balance}";
                // The set date is shown only when present. A limit of 500 with a date gives
                // "Credit limit: 500 (since " plus the date and ")"; without a date the text is
                // just "Credit limit: 500".
                txtCreditLimit.Text = string.IsNullOrEmpty(data.CreditLimitSetDate) ? $"Credit limit: {data.CreditLimit}" : $"Credit limit: {data.CreditLimit} (since {data.CreditLimitSetDate})";

                var rows = new SelectList();
                if (data.Transactions != null)
                {
                    // Each transaction becomes one text row: created-on, type and amount, then ",
                    // order #" and the id when the transaction has an order id. These rows carry
                    // no Value and are for display only.
                    rows.AddRange(data.Transactions.Select(transaction => new SelectListItem
                    {
                        Text = $"{transaction.CreatedOn} {transaction.TransactionType} {transaction.Amount}{(string.IsNullOrEmpty(transaction.OrderId) ? "" : ", order #" + transaction.OrderId)}"
                    }));
                }
                // The dropdown list adapter renders plain text rows here. A null transaction list
                // gives an empty list rather than an error.
                lstTransactions.Adapter = new DeliverOnDropdownListAdapter(ParentActivity, rows);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "StoreAccountFragment.syncData");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        /// <summary>
        /// Removes both handlers, this one included, so later back events from the activity no
        /// longer reach this fragment.
        /// </summary>
        void Activity_OnUnBindBack(object sender, EventArgs e)
        {
            ((MyAccountActivity)ParentActivity).OnBack -= Activity_OnBack;
            ((MyAccountActivity)ParentActivity).OnUnBindBack -= Activity_OnUnBindBack;
        }

        void Activity_OnBack(object sender, EventArgs e)
        {
            // Back closes the whole hosting activity, not just this fragment.
            Activity.Finish();
        }
    }
}
