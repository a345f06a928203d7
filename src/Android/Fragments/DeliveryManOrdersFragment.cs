/*
 * Shows the driver's current trip and drives its lifecycle through the shared
 * DeliveryManViewModel. A resume that the activity marks as needing it reloads the trip. showTrip
 * sets each button's visibility from the trip status and the view model's track-finished and
 * store-arrived flags, and showDeliveries lists the deliveries under the chosen filter. Once the
 * trip is in progress, location is wired in two steps, first the app's service-connected event and
 * then the service's location event, and each fix sends a position. Opening a delivery marks the
 * activity for a reload so its changes show on return; OnDestroy drops both subscriptions.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Android.LocationHandler;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// The driver's trip, the content of DeliveryManOrdersActivity: its deliveries (all, selected
    /// and loaded, or cancelled), start and stop, the last delivery and the return to the store.
    /// While the trip is tracked each GPS fix is sent to the store.
    /// </summary>
    public class DeliveryManOrdersFragment : BaseFragment
    {
        DeliveryManViewModel _viewModel;
        /// <summary>
        /// Index of the chosen filter button: 0 for all, 1 for loaded, 2 for cancelled. It is
        /// passed as is to FilterDeliveries and starts at 0.
        /// </summary>
        int selectedFilter;
        TextView txtTrip, txtLastPosition;
        Button btnStart, btnStop, btnNext, btnLastDelivery, btnReturnToStore;
        Button[] filterButtons;
        ListView lstDeliveries;

        /// <summary>
        /// The cast assumes this fragment is hosted only by DeliveryManOrdersActivity; any other
        /// host makes it throw.
        /// </summary>
        DeliveryManOrdersActivity OrdersActivity => (DeliveryManOrdersActivity)ParentActivity;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_delivery_man_orders, container, false);
            _viewModel = DeliveryManViewModel.Instance;
            LoadingOverlay = view.FindViewById<View>(Resource.Id.loadingOverlay);
            txtTrip = view.FindViewById<TextView>(Resource.Id.txtTrip);
            txtLastPosition = view.FindViewById<TextView>(Resource.Id.txtLastPosition);
            btnStart = view.FindViewById<Button>(Resource.Id.btnStart);
            btnStart.Click += BtnStart_Click;
            btnStop = view.FindViewById<Button>(Resource.Id.btnStop);
            btnStop.Click += BtnStop_Click;
            btnNext = view.FindViewById<Button>(Resource.Id.btnNext);
            btnNext.Click += (sender, e) => openDelivery(_viewModel.GetNextOrderId());
            btnLastDelivery = view.FindViewById<Button>(Resource.Id.btnLastDelivery);
            btnLastDelivery.Click += BtnLastDelivery_Click;
            btnReturnToStore = view.FindViewById<Button>(Resource.Id.btnReturnToStore);
            btnReturnToStore.Click += BtnReturnToStore_Click;
            filterButtons = new[]
            {
                view.FindViewById<Button>(Resource.Id.btnFilterAll),
                view.FindViewById<Button>(Resource.Id.btnFilterLoaded),
                view.FindViewById<Button>(Resource.Id.btnFilterCancelled)
            };
            for (int i = 0; i < filterButtons.Length; i++)
            {
                // A copy is needed because lambdas in a for loop share the loop variable. Without
                // it, all three buttons would see i after the loop, which is 3, an index with no
                // button.
                int filter = i;
                filterButtons[i].Click += (sender, e) =>
                {
                    selectedFilter = filter;
                    showDeliveries();
                };
            }
            lstDeliveries = view.FindViewById<ListView>(Resource.Id.lstDeliveries);
            // The position indexes FilteredDeliveries, which matches the rows because
            // showDeliveries builds the adapter from that list right after filtering.
            lstDeliveries.ItemClick += (sender, e) => openDelivery(_viewModel.FilteredDeliveries[e.Position].Id);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Not while the location permission is asked for, nor on the resume that follows it.
            if (!OrdersActivity.IsDialogShown && OrdersActivity.IsSyncRequired)
            {
                syncData();
            }
        }

        public override void OnDestroy()
        {
            App.Current.LocationServiceConnected -= App_LocationServiceConnected;
            // The service exists only after it has connected, so its handler is removed only when
            // it is there.
            if (App.Current.LocationService != null)
            {
                App.Current.LocationService.LocationChanged -= LocationService_LocationChanged;
            }
            base.OnDestroy();
        }

        async void syncData()
        {
            try
            {
                ShowLoadingOverlay();
                await _viewModel.GetDeliveryManDetails();
                // The fragment may have been detached while the fetch was running; its views are
                // then left alone.
                if (!IsAdded)
                {
                    return;
                }
                showTrip();
                // Tracking resumes on each sync of a trip that is already in progress, not only
                // after Start.
                if (_viewModel.DeliveryTripDetailsModel?.StatusId == DeliveryTripStatus.INPROGRESS)
                {
                    initLocation();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliveryManOrdersFragment.syncData");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        void showTrip()
        {
            var trip = _viewModel.DeliveryTripDetailsModel;
            txtTrip.Text = trip == null ? "There is no delivery trip." : $"Trip #{trip.Id} {trip.Status}: {trip.OrdersSummaryStr}";
            txtLastPosition.Text = string.IsNullOrEmpty(trip?.LastDeliveryManPosition) ? "" : $"Last position {trip.LastDeliveryManPosition}";
            // A trip counts as running while it is in progress and the driver has not stopped
            // tracking it.
            bool running = trip?.StatusId == DeliveryTripStatus.INPROGRESS && !_viewModel.DeliveryTripTrackFinished;
            // Start shows only for a trip whose status orders before INPROGRESS.
            btnStart.Visibility = trip != null && trip.StatusId < DeliveryTripStatus.INPROGRESS ? ViewStates.Visible : ViewStates.Gone;
            btnStop.Visibility = running ? ViewStates.Visible : ViewStates.Gone;
            btnLastDelivery.Visibility = running ? ViewStates.Visible : ViewStates.Gone;
            // GetNextOrderId returns -1 when there is no next delivery, so Next is hidden then;
            // openDelivery would ignore it anyway.
            btnNext.Visibility = running && _viewModel.GetNextOrderId() != -1 ? ViewStates.Visible : ViewStates.Gone;
            // Return to store shows for a trip whose track is finished and whose driver has not
            // yet arrived at the store.
            btnReturnToStore.Visibility = _viewModel.DeliveryTripId != 0 && _viewModel.DeliveryTripTrackFinished && !_viewModel.IsDriverStoreArrived ? ViewStates.Visible : ViewStates.Gone;
            showDeliveries();
        }

        void showDeliveries()
        {
            _viewModel.FilterDeliveries(selectedFilter);
            for (int i = 0; i < filterButtons.Length; i++)
            {
                // The button of the active filter is disabled to mark it; the other two stay
                // tappable.
                filterButtons[i].Enabled = i != selectedFilter;
            }
            // A new adapter is built over the freshly filtered list each time, so row positions
            // match FilteredDeliveries.
            lstDeliveries.Adapter = new DeliveryAdapter(ParentActivity, _viewModel.FilteredDeliveries);
        }

        void openDelivery(int deliveryId)
        {
            // Negative ids, such as -1 from GetNextOrderId, open nothing.
            if (deliveryId < 0)
            {
                return;
            }
            // The delivery's changes show here once the driver is back.
            OrdersActivity.IsSyncRequired = true;
            var intent = new Intent(ParentActivity, typeof(DeliveryManOrderDetailActivity));
            intent.PutExtra("DeliveryId", deliveryId);
            StartActivity(intent);
        }

        async void BtnStart_Click(object sender, EventArgs e)
        {
            try
            {
                ShowLoadingOverlay();
                if (await _viewModel.StartDelivery())
                {
                    initLocation();
                }
                showTrip();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliveryManOrdersFragment.BtnStart_Click");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        /// <summary>
        /// Ends the trip; the way back is still tracked until the driver is at the store.
        /// </summary>
        async void BtnStop_Click(object sender, EventArgs e)
        {
            try
            {
                ShowLoadingOverlay();
                await _viewModel.StopDelivery();
                // The flag is set only when StopDelivery completes without throwing; an exception
                // skips it and leaves the trip running on screen.
                _viewModel.DeliveryTripTrackFinished = true;
                showTrip();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliveryManOrdersFragment.BtnStop_Click");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        void BtnLastDelivery_Click(object sender, EventArgs e)
        {
            _viewModel.UpdateLastDelivery();
            // Disabled after one tap, so this view reports the last delivery once.
            btnLastDelivery.Enabled = false;
        }

        void BtnReturnToStore_Click(object sender, EventArgs e)
        {
            _viewModel.UpdateReturnToStore();
            // Setting the flag hides the return button through showTrip and, with the track
            // finished, stops position updates.
            _viewModel.IsDriverStoreArrived = true;
            showTrip();
        }

        void initLocation()
        {
            // Removing before adding keeps a single subscription when this runs again, on a later
            // sync or after Start. Without it, each fix would be sent once per extra subscription.
            App.Current.LocationServiceConnected -= App_LocationServiceConnected;
            App.Current.LocationServiceConnected += App_LocationServiceConnected;
            OrdersActivity.InitLocationManager();
        }

        void App_LocationServiceConnected(object sender, ServiceConnectedEventArgs e)
        {
            // The same remove-then-add step guards against the service connecting more than once.
            App.Current.LocationService.LocationChanged -= LocationService_LocationChanged;
            App.Current.LocationService.LocationChanged += LocationService_LocationChanged;
        }

        void LocationService_LocationChanged(object sender, LocationChangedEventArgs e)
        {
            // Positions stop only when both flags are set. During the trip, the track is not
            // finished, so positions are sent. After Stop, the track is finished but the driver
            // has not arrived, so the way back is still sent. After return to store, both flags
            // are set and positions stop.
            if (!_viewModel.DeliveryTripTrackFinished || !_viewModel.IsDriverStoreArrived)
            {
                // Invariant culture keeps the decimal point a dot, for example "45.5,-73.6". The
                // second argument is passed as null.
                _viewModel.SetDeliveryManPositionByDriverId(string.Format(CultureInfo.InvariantCulture, "{0},{1}", e.Location.Latitude, e.Location.Longitude), null);
            }
        }
    }
}
