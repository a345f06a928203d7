using System;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// One delivery of the driver's trip: customer, address, time and instructions; the driver
    /// writes a note, navigates there, and marks it delivered at the last known position.
    /// </summary>
    public class DeliveryManOrderDetailFragment : BaseFragment
    {
        /// <summary>
        /// The latest GPS fix, fed by the hosting activity.
        /// </summary>
        public Location LastLocation { get; set; }

        /// <summary>
        /// The altitude where the car was last parked, fed by the hosting activity.
        /// </summary>
        public double CarAltitude { get; set; }

        DeliveryModel delivery;
        TextView txtOrderId, txtCustomer, txtAddress, txtTime, txtInstructions, txtStatus;
        EditText etDriverNote;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_delivery_man_order_detail, container, false);
            LoadingOverlay = view.FindViewById<View>(Resource.Id.loadingOverlay);
            txtOrderId = view.FindViewById<TextView>(Resource.Id.txtOrderId);
            txtCustomer = view.FindViewById<TextView>(Resource.Id.txtCustomer);
            txtAddress = view.FindViewById<TextView>(Resource.Id.txtAddress);
            txtTime = view.FindViewById<TextView>(Resource.Id.txtTime);
            txtInstructions = view.FindViewById<TextView>(Resource.Id.txtInstructions);
            txtStatus = view.FindViewById<TextView>(Resource.Id.txtStatus);
            etDriverNote = view.FindViewById<EditText>(Resource.Id.etDriverNote);
            view.FindViewById<Button>(Resource.Id.btnSaveNote).Click += (sender, e) => DeliveryManViewModel.Instance.SaveDeliveryNote(delivery.Id, etDriverNote.Text);
            view.FindViewById<Button>(Resource.Id.btnNavigate).Click += BtnNavigate_Click;
            view.FindViewById<Button>(Resource.Id.btnDelivered).Click += BtnDelivered_Click;

            return view;
        }

        /// <summary>
        /// Finds the delivery in the driver's trip, loading the trip when it is not loaded yet.
        /// </summary>
        public async void SyncData(int deliveryId)
        {
            try
            {
                ShowLoadingOverlay();
                var viewModel = DeliveryManViewModel.Instance;
                if (viewModel.DeliveryTripDetailsModel?.Deliveries == null)
                {
                    await viewModel.GetDeliveryManDetails();
                }
                delivery = viewModel.DeliveryTripDetailsModel?.Deliveries?.FirstOrDefault(x => x.Id == deliveryId);
                showDelivery();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliveryManOrderDetailFragment.SyncData");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        void showDelivery()
        {
            if (delivery == null)
            {
                txtOrderId.Text = "Delivery not found";
                return;
            }
            txtOrderId.Text = $"Order #{delivery.ComputedOrderId}";
            txtCustomer.Text = $"{delivery.CustomerName} {delivery.CustomerPhone}";
            txtAddress.Text = delivery.ShippingAddress;
            txtTime.Text = delivery.DeliveryTime;
            txtInstructions.Text = delivery.DeliveryInstructions;
            txtStatus.Text = delivery.StatusId.ToString();
            etDriverNote.Text = delivery.DriverNote;
        }

        /// <summary>
        /// Tells the store the driver is on the way, and opens the address in the map app.
        /// </summary>
        void BtnNavigate_Click(object sender, EventArgs e)
        {
            if (delivery == null)
            {
                return;
            }
            DeliveryManViewModel.Instance.NavigateToDeliveryAddress(delivery.Id);
            if (!string.IsNullOrEmpty(delivery.AndroidNavigationUrl))
            {
                StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(delivery.AndroidNavigationUrl)));
            }
        }

        async void BtnDelivered_Click(object sender, EventArgs e)
        {
            try
            {
                if (delivery == null)
                {
                    return;
                }
                ShowLoadingOverlay();
                if (LastLocation != null)
                {
                    DeliveryManViewModel.Instance.SetDeliveryPosition(delivery.Id, string.Format(CultureInfo.InvariantCulture, "{0},{1}", LastLocation.Latitude, LastLocation.Longitude));
                }
                int deliveryId = delivery.Id;
                if (await DeliveryManViewModel.Instance.SetDeliveryItemStatus(delivery, Delivery_Status.DELIVERED))
                {
                    delivery = DeliveryManViewModel.Instance.DeliveryTripDetailsModel.Deliveries.FirstOrDefault(x => x.Id == deliveryId);
                    showDelivery();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliveryManOrderDetailFragment.BtnDelivered_Click");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }
    }
}
