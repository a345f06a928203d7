/*
 * Shows the subscription options from the shared CheckoutViewModel for an address or a zip code,
 * and reloads them whenever the view model reports a subscription check change. The last address
 * and zip code are remembered so that a reload repeats the same query. The list and fee text
 * appear only when the load succeeds and the model is enabled with more than one item.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class SubscriptionFragment : BaseFragment
    {
        ListView lvSubscriptions;
        Context _context;
        CheckoutViewModel _checkoutViewModel;
        TextView txtServiceFeeText;
        /// <summary>
        /// Address used by the last load; -3 is the default passed when no address is given.
        /// </summary>
        public int LastAddress = -3;
        public string LastZipCode = "";

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.layout_subscription, container, false);
            _context = view.Context;
            initControls(view);

            return view;
        }

        public override void OnDestroyView()
        {
            // The view model is shared, so the handler initControls attached goes with this view.
            _checkoutViewModel.OnSubscriptionCheckChanged -= _checkoutViewModel_OnSubscriptionCheckChanged;
            base.OnDestroyView();
        }

        void initControls(View view)
        {
            _checkoutViewModel = CheckoutViewModel.Instance;

            _checkoutViewModel.OnSubscriptionCheckChanged += _checkoutViewModel_OnSubscriptionCheckChanged;

            lvSubscriptions = view.FindViewById<ListView>(Resource.Id.lvSubscriptions);

            txtServiceFeeText = view.FindViewById<TextView>(Resource.Id.txtServiceFeeText);


            syncData();
        }

        void _checkoutViewModel_OnSubscriptionCheckChanged(object sender, int e)
        {
            syncData(LastAddress, LastZipCode);
        }

        /// <summary>
        /// Loads subscriptions for the address, or for the zip code when no positive address id is
        /// given, and waits for the result before updating the list. Both views are hidden first,
        /// so a failed or too-small result leaves them hidden; for example, a model with exactly
        /// one item is not shown.
        /// </summary>
        public void syncData(int selectedAddressId = -3, string zipCode = "")
        {
            // A positive address takes precedence, so any zip code passed with it is dropped and
            // not remembered.
            if (selectedAddressId > 0)
            {
                zipCode = string.Empty;
            }
            LastAddress = selectedAddressId;
            LastZipCode = zipCode;

            var result = true;
            // Task.Run followed by Result blocks the calling thread until GetSubscriptionsList
            // completes.
            result = System.Threading.Tasks.Task.Run(() => _checkoutViewModel.GetSubscriptionsList(selectedAddressId, zipCode)).Result; 

            lvSubscriptions.Visibility = ViewStates.Gone;
            txtServiceFeeText.Visibility = ViewStates.Gone;

            if (result && _checkoutViewModel.SubscriptionModel != null && _checkoutViewModel.SubscriptionModel.Items.Count > 1 && _checkoutViewModel.SubscriptionModel.IsEnabled)
            {
                lvSubscriptions.Adapter = new SubscriptionAdapter(_context, _checkoutViewModel);
                lvSubscriptions.Visibility = ViewStates.Visible;
                txtServiceFeeText.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Reloads by zip code alone, with the default address id.
        /// </summary>
        public void UpdateSubscriptionsByZipCode(string zipCode)
        {
            syncData(-3, zipCode);
        }

        /// <summary>
        /// Non-positive ids fall back to a load with the defaults, which also discards the last zip
        /// code.
        /// </summary>
        public void UpdateSubscriptionByAddress(int addressId)
        {
            if (addressId > 0)
            {
                syncData(addressId);
            }
            else
            {
                syncData();
            }
        }
    }
}
