/*
 * Driver-side state for one delivery trip, kept in a shared instance that sends every server call
 * through StoreClient. GetDeliveryManDetails and the start and stop calls replace the current trip
 * details. The filter, next-order and completion checks read the Deliveries list of that trip. GPS
 * points queue in DeliveryManPositions until the server accepts them. Several methods are async
 * void, so callers cannot await them or see their results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using Plugin.Media.Abstractions;

namespace QUARENEX.Mobiles.Models
{
    public class DeliveryManViewModel
    {
        /// <summary>
        /// Created on the first read of Instance, which then returns the same object.
        /// </summary>
        private static DeliveryManViewModel _instance;
        private readonly StoreClient _storeClient;
        private DeliveryTripDetailsModel _deliveryTripDetailsModel;
        private MapType _mapType;
        /// <summary>
        /// Set only by FilterDeliveries; it is null or a list drawn from the current trip's
        /// Deliveries.
        /// </summary>
        public List<DeliveryModel> FilteredDeliveries;
        /// <summary>
        /// Backlog of positions the server has not yet accepted.
        /// </summary>
        public List<DeliveryManPosition> DeliveryManPositions;
        /// <summary>
        /// Starts true and turns false when a trip with a new id is seen; GetDeliveryManDetails
        /// reads it to decide whether to drop the trip when the server returns none.
        /// </summary>
        public bool DeliveryTripTrackFinished;
        public bool IsDriverStoreArrived;
        /// <summary>
        /// Id of the last trip seen; StopDelivery, UpdateLastDelivery and UpdateReturnToStore send
        /// this value, not the id inside DeliveryTripDetailsModel.
        /// </summary>
        public int DeliveryTripId;

        public static DeliveryManViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new DeliveryManViewModel();
                return _instance;
            }
        }

        public DeliveryTripDetailsModel DeliveryTripDetailsModel
        {
            get
            {
                return _deliveryTripDetailsModel;
            }
            set
            {
                _deliveryTripDetailsModel = value;
            }
        }

        public MapType MapType
        {
            get
            {
                return _mapType;
            }
            set
            {
                _mapType = value;
            }
        }

        /// <summary>
        /// Defaults: Google maps and tracking marked finished, so no trip is held over until one
        /// with a new id arrives.
        /// </summary>
        public DeliveryManViewModel()
        {
            _storeClient = StoreClient.Instance;
            DeliveryManPositions = new List<DeliveryManPosition>();
            _mapType = MapType.Google;
            DeliveryTripTrackFinished = true;
        }

        /// <summary>
        /// On a null response the current trip is cleared only if every delivery is DELIVERED (or
        /// there is no trip) or tracking is finished. Example: trip 12 is held, tracking is false
        /// and one delivery is still LOADED; the server returns null, so trip 12 stays.
        /// </summary>
        public async Task GetDeliveryManDetails()
        {
            var deliveryTripDetailsModel = await _storeClient.GetDeliveryManDetails(WorkContext.Instance.Customer.Id);
            if (deliveryTripDetailsModel != null)
            {
                DeliveryTripDetailsModel = deliveryTripDetailsModel;
                // A different trip id restarts tracking. Reading the same trip again leaves the
                // flag as it was.
                if (DeliveryTripDetailsModel != null && DeliveryTripId != DeliveryTripDetailsModel.Id)
                {
                    DeliveryTripId = DeliveryTripDetailsModel.Id;
                    DeliveryTripTrackFinished = false;
                }
            }
            else if (CheckAllDeliveriesProcessed() || DeliveryTripTrackFinished)
            {
                DeliveryTripDetailsModel = null;
            }
        }

        public async Task<bool> StartDelivery()
        {
            // The response is stored even when null, which replaces any trip held before.
            DeliveryTripDetailsModel = await _storeClient.StartDelivery();
            // True only when the server answers with a trip whose status is INPROGRESS.
            if (_deliveryTripDetailsModel != null && _deliveryTripDetailsModel.StatusId == DeliveryTripStatus.INPROGRESS)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public async Task StopDelivery()
        {
            // The trip details become whatever the server returns, which may be null.
            DeliveryTripDetailsModel = await _storeClient.StopDelivery(DeliveryTripId);
        }

        public async Task NavigateToDeliveryAddress(int deliveryId)
        {
            // The server result is read but not returned, so the caller learns nothing of the
            // outcome.
            var result = await _storeClient.NavigateToDeliveryAddress(deliveryId);
        }

        public async void SetDeliveryPosition(int deliveryId, string latlong)
        {
            // async void: the caller cannot await this call or learn whether it succeeded.
            var result = await _storeClient.SetDeliveryPosition(deliveryId, latlong);
        }

        /// <summary>
        /// Positions queue up locally. Each call sends the whole backlog and removes the points it
        /// sent only after the server accepts them, so unsent points go out again with the next
        /// position. Exceptions do not reach the caller.
        /// </summary>
        public async void SetDeliveryManPositionByDriverId(string latlong, string err)
        {
            // Any failure, including a rejected send, leaves the queued points in place for the
            // next call.
            try
            {
                // The timestamp is UTC shifted by WorkContext.TimeDifference and formatted as
                // "yyyy-MM-dd HH:mm:ss".
                var dMan = new DeliveryManPosition
                {
                    latlng = latlong,
                    time = DateTime.UtcNow.Add(WorkContext.Instance.TimeDifference).ToString("yyyy-MM-dd HH:mm:ss"),
                    error = err
                };

                DeliveryManPositions.Add(dMan);

                // ToList takes a snapshot, so points added by another call while this send is
                // awaited are not part of the removal below. Example: 3 points fail to send; the
                // next call adds a 4th and sends all 4.
                var value = new ParentROdata<List<DeliveryManPosition>>(DeliveryManPositions.ToList());
                var json = JsonHelper.Serialize(value);
                var result = await _storeClient.SetDeliveryManPositions(json);
                if (result)
                {
                    // Removes only the entries in the snapshot that was sent.
                    DeliveryManPositions.RemoveAll(value.ROdata.Contains);
                }
            }
            catch (Exception ex)
            {
            }
        }

        public async Task<bool> SetDeliveryItemStatus(DeliveryModel deliveryItem, Delivery_Status status)
        {
            // On success the server's copy of the delivery replaces the local one; on a null
            // response the list is left unchanged and false is returned.
            var delivery = await _storeClient.SetDeliveryItemStatus(deliveryItem.Id, status);
            if (delivery != null)
            {
                // Matched by id, so the server copy replaces the delivery even when the trip was
                // read again and deliveryItem is no longer an element of the current Deliveries.
                var index = _deliveryTripDetailsModel.Deliveries.FindIndex(x => x.Id == deliveryItem.Id);
                _deliveryTripDetailsModel.Deliveries[index] = delivery;
                return true;
            }
            return false;
        }

        public async void SaveDeliveryNote(int entityId, string note)
        {
            var result = await _storeClient.SetDeliveryItemNote(entityId, note);
        }

        /// <summary>
        /// Passes the box data straight through and returns the server's success flag.
        /// </summary>
        public async Task<bool> SaveDeliveryBox(int deliveryId, int driverId, string boxNumber, bool isDelivered, string geolocation)
        {
            return await _storeClient.SaveDeliveryBox(deliveryId, driverId, boxNumber, isDelivered, geolocation);
        }

        public async void UpdateLastDelivery()
        {
            // Sends DeliveryTripId; the result is discarded.
            var result = await _storeClient.UpdateLastDelivery(DeliveryTripId);
        }

        public async void UpdateReturnToStore()
        {
            // Sends DeliveryTripId; the result is discarded.
            var result = await _storeClient.UpdateReturnToStore(DeliveryTripId);
        }

        public async Task<DeliveryPicture> UploadDeliveryPicture(int deliveryId, MediaFile mediaFile)
        {
            return await _storeClient.UploadDeliveryPicture(deliveryId, mediaFile);
        }

        public async Task<bool> RemoveDeliveryPicture(int pictureId)
        {
            return await _storeClient.DeleteDeliveryPicture(pictureId);
        }

        /// <summary>
        /// Filter 0 gives all deliveries (the same list object, not a copy), 1 gives SELECTED or
        /// LOADED, and 2 gives CANCELLED. Any other value, or no trip or list, leaves
        /// FilteredDeliveries null.
        /// </summary>
        public void FilterDeliveries(int selectedFilter)
        {
            FilteredDeliveries = null;
            if (_deliveryTripDetailsModel != null && _deliveryTripDetailsModel.Deliveries != null)
            {
                switch (selectedFilter)
                {
                    case 0:
                        FilteredDeliveries = _deliveryTripDetailsModel.Deliveries;

                        break;
                    case 1:
                        FilteredDeliveries = _deliveryTripDetailsModel.Deliveries.FindAll(x =>
                            (x.StatusId == Delivery_Status.SELECTED || x.StatusId == Delivery_Status.LOADED));

                        break;
                    case 2:
                        FilteredDeliveries = _deliveryTripDetailsModel.Deliveries.FindAll(x => x.StatusId == Delivery_Status.CANCELLED);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the Id of the first delivery in list order that is SELECTED, LOADED or
        /// INPROGRESS, or -1 when there is none or no trip is loaded.
        /// </summary>
        public int GetNextOrderId()
        {
            if (_deliveryTripDetailsModel != null && _deliveryTripDetailsModel.Deliveries != null)
            {
                var delivery = _deliveryTripDetailsModel.Deliveries.Find(x =>
                            (x.StatusId == Delivery_Status.SELECTED || x.StatusId == Delivery_Status.LOADED || x.StatusId == Delivery_Status.INPROGRESS));
                if (delivery != null)
                {
                    return delivery.Id;
                }
            }
            return -1;
        }

        /// <summary>
        /// True when there is no trip, no list or an empty list. Otherwise false at the first
        /// delivery not DELIVERED, so a cancelled delivery also counts as unprocessed.
        /// </summary>
        public bool CheckAllDeliveriesProcessed()
        {
            if (_deliveryTripDetailsModel != null && _deliveryTripDetailsModel.Deliveries != null)
            {
                foreach (var delivery in _deliveryTripDetailsModel.Deliveries)
                {
                    if (delivery.StatusId != Delivery_Status.DELIVERED)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True when no box has IsDelivered false, which includes an empty box list.
        /// </summary>
        public bool CheckAllBoxesDelivered(DeliveryModel selectedDelivery)
        {
            var checkNotDelivered = selectedDelivery.DeliveryBoxes.FirstOrDefault(x => !x.IsDelivered);
            if (checkNotDelivered != null)
                return false;
            return true;
        }
    }
}
