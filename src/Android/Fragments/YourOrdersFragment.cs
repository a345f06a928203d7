/*
 * Lists the customer's orders from MyAccountViewModel and opens OrderDetailActivity for the chosen
 * one. initControls runs once, from OnCreateView, and wires the list and the hosting
 * MyAccountActivity's back events. syncData runs on every OnResume: it refetches the orders and
 * rebuilds the rows. A tap position indexes straight into the view model's order list, so the rows
 * must stay in that list's order.
 */
using System;
using System.Linq;
using Android.Content;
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
    /// The customer's orders, newest first; a tap opens the order's detail. With
    /// ShowSpecificOrder the detail of UpdatedOrderId (or, without one, of the newest order)
    /// opens as soon as the list arrives.
    /// </summary>
    public class YourOrdersFragment : BaseFragment
    {
        /// <summary>
        /// Set before the fragment resumes to open one order's detail after the list loads.
        /// syncData clears it after its first use.
        /// </summary>
        public bool ShowSpecificOrder;
        /// <summary>
        /// The order opened when ShowSpecificOrder is set. Zero or less means the order with the
        /// highest id.
        /// </summary>
        public int UpdatedOrderId;

        private MyAccountViewModel _accountViewModel;
        private ListView lstOrders;
        private TextView txtNoOrders;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_your_orders, container, false);
            initControls(view);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // An order changed in its detail screen (name, cancel) shows its new state here.
            syncData();
        }

        void initControls(View view)
        {
            try
            {
                _accountViewModel = MyAccountViewModel.Instance;
                LoadingOverlay = view.FindViewById<View>(Resource.Id.loadingOverlay);
                txtNoOrders = view.FindViewById<TextView>(Resource.Id.txtNoOrders);
                lstOrders = view.FindViewById<ListView>(Resource.Id.lstOrders);
                // The tap position is used as an index into the view model's Orders as read at tap
                // time. syncData builds the rows from that same list in the same order.
                lstOrders.ItemClick += (sender, e) => openOrder(_accountViewModel.CustomerOrderListModel.Orders[e.Position].Id);

                ((MyAccountActivity)ParentActivity).OnBack += Activity_OnBack;
                ((MyAccountActivity)ParentActivity).OnUnBindBack += Activity_OnUnBindBack;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "YourOrdersFragment.initControls");
            }
        }

        async void syncData()
        {
            try
            {
                ShowLoadingOverlay();
                // Any awaited result is not used; the orders are read afterwards from the view
                // model's CustomerOrderListModel.
                await _accountViewModel.GetOrders();

                var orders = _accountViewModel.CustomerOrderListModel?.Orders;
                // IsAdded is checked after the await because the fragment may have been detached
                // while the request ran. A null list also skips the update; finally still hides
                // the overlay.
                if (orders == null || !IsAdded)
                {
                    return;
                }

                var rows = new SelectList();
                // Row text is the id, the order name when set, the creation date, the status and
                // the total; the id is also kept as the row's Value. Order 17 named "Weekly"
                // starts "Order #17 Weekly, ".
                rows.AddRange(orders.Select(order => new SelectListItem
                {
                    Text = $"Order #{order.Id}{(string.IsNullOrEmpty(order.OrderName) ? "" : " " + order.OrderName)}, {order.CreatedOnString}, {order.OrderStatus}, {order.OrderTotal}",
                    Value = order.Id.ToString()
                }));
                lstOrders.Adapter = new DeliverOnDropdownListAdapter(ParentActivity, rows);
                // The empty-list message shows only when the fetch returned zero orders.
                txtNoOrders.Visibility = orders.Count == 0 ? ViewStates.Visible : ViewStates.Gone;

                if (ShowSpecificOrder && orders.Count > 0)
                {
                    // Cleared before opening, so the OnResume that follows the return from the
                    // detail screen calls syncData again without reopening the order.
                    ShowSpecificOrder = false;
                    // With no UpdatedOrderId and orders 12, 15 and 9 listed, order 15 opens.
                    openOrder(UpdatedOrderId > 0 ? UpdatedOrderId : orders.Max(order => order.Id));
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "YourOrdersFragment.syncData");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        void openOrder(int orderId)
        {
            Intent intent = new Intent(ParentActivity, typeof(OrderDetailActivity));
            intent.PutExtra("OrderId", orderId);
            StartActivity(intent);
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
