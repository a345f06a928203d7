/*
 * Works on one delivery object taken from the trip held by the shared DeliveryManViewModel.
 * SyncData must run after OnCreateView, because showDelivery writes into the views found there.
 * Box and picture actions change the local lists only when the view model reports success, then
 * refresh their adapter. Navigating and marking delivered look the delivery up again by id and
 * redraw everything. Actions that wait on the store show the loading overlay and hide it in a
 * finally block; failures become an error dialog. Positions come from LastLocation, which the host
 * activity keeps current.
 */
using System;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Plugin.Media;
using Plugin.Media.Abstractions;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// One delivery of the driver's trip: customer, address, time and instructions; the driver
    /// writes a note, navigates there, hands over its boxes, takes pictures, and marks it
    /// delivered at the last known position.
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

        /// <summary>
        /// Null until SyncData finds the id in the trip, and null again when a later lookup misses.
        /// The button handlers return early while it is null.
        /// </summary>
        DeliveryModel delivery;
        TextView txtOrderId, txtCustomer, txtAddress, txtTime, txtInstructions, txtStatus;
        EditText etDriverNote;
        ListView lstBoxes;
        RecyclerView recPictures;
        DeliveryPictureAdapter pictureAdapter;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_delivery_man_order_detail, container, false);
            // The overlay that the Show and Hide overlay calls in this fragment toggle around each
            // wait on the store.
            LoadingOverlay = view.FindViewById<View>(Resource.Id.loadingOverlay);
            txtOrderId = view.FindViewById<TextView>(Resource.Id.txtOrderId);
            txtCustomer = view.FindViewById<TextView>(Resource.Id.txtCustomer);
            txtAddress = view.FindViewById<TextView>(Resource.Id.txtAddress);
            txtTime = view.FindViewById<TextView>(Resource.Id.txtTime);
            txtInstructions = view.FindViewById<TextView>(Resource.Id.txtInstructions);
            txtStatus = view.FindViewById<TextView>(Resource.Id.txtStatus);
            etDriverNote = view.FindViewById<EditText>(Resource.Id.etDriverNote);
            lstBoxes = view.FindViewById<ListView>(Resource.Id.lstBoxes);
            lstBoxes.ItemClick += LstBoxes_ItemClick;
            recPictures = view.FindViewById<RecyclerView>(Resource.Id.recPictures);
            // The delivery's pictures are laid out as a sideways strip.
            recPictures.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Horizontal, false));
            view.FindViewById<Button>(Resource.Id.btnSaveNote).Click += BtnSaveNote_Click;
            view.FindViewById<Button>(Resource.Id.btnNavigate).Click += BtnNavigate_Click;
            view.FindViewById<Button>(Resource.Id.btnTakePicture).Click += BtnTakePicture_Click;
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
                // The trip is fetched only when no deliveries are held yet. A trip that is already
                // loaded is reused as it is, so opening several deliveries costs one fetch.
                if (viewModel.DeliveryTripDetailsModel?.Deliveries == null)
                {
                    await viewModel.GetDeliveryManDetails();
                }
                // A missing trip or an unknown id leaves delivery null, and showDelivery then
                // shows only the not-found text.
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
            // On a miss, the other fields keep whatever they showed before; only the order line
            // changes.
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
            lstBoxes.Adapter = new DeliveryBoxAdapter(ParentActivity, delivery.DeliveryBoxes);
            // A new adapter is built on each redraw and its remove event is subscribed again, so
            // only the current adapter's clicks reach PictureAdapter_RemoveClick.
            pictureAdapter = new DeliveryPictureAdapter(ParentActivity, delivery.DeliveryPictures);
            pictureAdapter.RemoveClick += PictureAdapter_RemoveClick;
            recPictures.SetAdapter(pictureAdapter);
        }

        string lastLatLng()
        {
            // Invariant culture keeps the decimal point a dot whatever the device locale, so the
            // comma only separates the two values, as in "45.5,-73.6". With no fix yet the result
            // is an empty string.
            return LastLocation == null ? "" : string.Format(CultureInfo.InvariantCulture, "{0},{1}", LastLocation.Latitude, LastLocation.Longitude);
        }

        void BtnSaveNote_Click(object sender, EventArgs e)
        {
            if (delivery != null)
            {
                // The note is sent as typed, including an empty text, and the local delivery
                // object is not updated here.
                DeliveryManViewModel.Instance.SaveDeliveryNote(delivery.Id, etDriverNote.Text);
            }
        }

        /// <summary>
        /// Tells the store the driver is on the way, and opens the address in the map app; the
        /// delivery is then read again, since the store changes its status.
        /// </summary>
        async void BtnNavigate_Click(object sender, EventArgs e)
        {
            try
            {
                if (delivery == null)
                {
                    return;
                }
                // The id is kept because delivery is replaced after the reload, and the lookup
                // must use the delivery that was shown when the button was tapped.
                int deliveryId = delivery.Id;
                // The store call is started before the map app opens, so both proceed at once. It
                // is awaited only after the overlay is up.
                var navigating = DeliveryManViewModel.Instance.NavigateToDeliveryAddress(deliveryId);
                if (!string.IsNullOrEmpty(delivery.AndroidNavigationUrl))
                {
                    // global:: is needed because this code sits inside a namespace ending in
                    // Android, which would otherwise hide the platform's Android.Net. With no
                    // navigation URL, the store is still told and the delivery is still reloaded.
                    StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(delivery.AndroidNavigationUrl)));
                }
                ShowLoadingOverlay();
                await navigating;
                // The whole trip is fetched again to pick up the status that the store has just
                // changed.
                await DeliveryManViewModel.Instance.GetDeliveryManDetails();
                delivery = DeliveryManViewModel.Instance.DeliveryTripDetailsModel?.Deliveries?.FirstOrDefault(x => x.Id == deliveryId);
                showDelivery();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliveryManOrderDetailFragment.BtnNavigate_Click");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        /// <summary>
        /// Marks the tapped box handed over, or not any more, where the driver is.
        /// </summary>
        async void LstBoxes_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                ShowLoadingOverlay();
                // e.Position indexes DeliveryBoxes directly, which matches the rows because the
                // list adapter is built from that same list.
                var box = delivery.DeliveryBoxes[e.Position];
                // Sends the opposite of the box's current state, so each tap toggles it, together
                // with the customer id and the driver's position, which is empty without a fix.
                if (await DeliveryManViewModel.Instance.SaveDeliveryBox(delivery.Id, WorkContext.Instance.Customer.Id, box.BoxNumber, !box.IsDelivered, lastLatLng()))
                {
                    // The local flag flips only after the store accepts, so a refused call leaves
                    // the row unchanged.
                    box.IsDelivered = !box.IsDelivered;
                    ((BaseAdapter)lstBoxes.Adapter).NotifyDataSetChanged();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliveryManOrderDetailFragment.LstBoxes_ItemClick");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        async void BtnTakePicture_Click(object sender, EventArgs e)
        {
            try
            {
                if (delivery == null)
                {
                    return;
                }
                // The media plugin has to be initialized before it can take a photo; calling this
                // on every tap keeps the order right.
                await CrossMedia.Current.Initialize();
                // The name carries the delivery id, so each picture for the same delivery asks for
                // the same file name in the Deliveries folder.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Directory = "Deliveries", Name = $"delivery_{delivery.Id}.jpg" });
                // No file when the driver leaves the camera without a picture.
                if (file == null)
                {
                    return;
                }
                // The overlay goes up only after the camera returns, so it never covers the camera
                // screen.
                ShowLoadingOverlay();
                var picture = await DeliveryManViewModel.Instance.UploadDeliveryPicture(delivery.Id, file);
                // Only a picture returned by the upload is added and shown; a null result leaves
                // the strip as it was.
                if (picture != null)
                {
                    delivery.DeliveryPictures.Add(picture);
                    pictureAdapter.NotifyDataSetChanged();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliveryManOrderDetailFragment.BtnTakePicture_Click");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        async void PictureAdapter_RemoveClick(object sender, DeliveryPicture picture)
        {
            try
            {
                ShowLoadingOverlay();
                if (await DeliveryManViewModel.Instance.RemoveDeliveryPicture(picture.Id))
                {
                    // The picture leaves the local list only when the store reports the removal,
                    // so a failed call keeps it visible.
                    delivery.DeliveryPictures.Remove(picture);
                    pictureAdapter.NotifyDataSetChanged();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliveryManOrderDetailFragment.PictureAdapter_RemoveClick");
            }
            finally
            {
                HideLoadingOverlay();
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
                // The delivered status is refused until the view model confirms every box is
                // marked, and the driver is told why.
                if (!DeliveryManViewModel.Instance.CheckAllBoxesDelivered(delivery))
                {
                    DialogHelper.ShowNormalDialog(ParentActivity, "Please mark each box delivered first.");
                    return;
                }
                ShowLoadingOverlay();
                // The position is sent only when a fix exists, so a delivery can still be marked
                // delivered without a GPS fix.
                if (LastLocation != null)
                {
                    DeliveryManViewModel.Instance.SetDeliveryPosition(delivery.Id, lastLatLng());
                }
                // The id is kept for the lookup that follows, because delivery is replaced from
                // the trip after the status change.
                int deliveryId = delivery.Id;
                if (await DeliveryManViewModel.Instance.SetDeliveryItemStatus(delivery, Delivery_Status.DELIVERED))
                {
                    // The redraw happens only when the status change succeeds; otherwise the page
                    // keeps showing the old state.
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
