/*
 * Holds one order's delivery stop as shown to a driver. It has order ids, the address and whether
 * it is valid, customer contact details, delivery status, navigation links, timing, box and case
 * counts, route position, distance and duration, and lists of boxes and pictures. The Is... flags
 * are read-only views of StatusId.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class DeliveryModel
	{
		public int TicketId { get; set; }
		public int DeliveryTripId { get; set; }

		public string OrderId { get; set; }
		public string OfflineOrderId { get; set; }

		public string ShippingAddress { get; set; }

		public bool AddressIsValid { get; set; }
		public string AddressValidatedOn { get; set; }
		public List<string> AddressValidationMessage { get; set; }

		public OrderStatus OrderStatusId { get; set; }
		public string DeliveryInstructions { get; set; }
		
		public string CustomerName { get; set; }
		public string CustomerPhone { get; set; }
		public int Id { get; set; }
		 
		public Delivery_Status StatusId { get; set; }
		/// <summary>
		/// Each of the four flags compares StatusId with one value, so at most one of them is true.
		/// A status outside those four makes all of them false.
		/// </summary>
		public bool IsNew
		{
			get { return this.StatusId == Delivery_Status.NEW; }
		}

		public bool IsDelivered
		{
			get { return this.StatusId == Delivery_Status.DELIVERED; }
		}

		public bool IsLoaded
		{
			get { return this.StatusId == Delivery_Status.LOADED; }
		}

		public bool IsCancelled
		{
			get { return this.StatusId == Delivery_Status.CANCELLED; }
		}

		public string AndroidNavigationUrl { get; set; }
		public string WebNavigationUrl { get; set; }

		public string DeliveryTime { get; set; }
		/// <summary>
		/// The time is given as a count of milliseconds plus a separate UTC offset in milliseconds,
		/// next to the text in DeliveryTime.
		/// </summary>
		public double DeliverOnMiliseconds { get; set; }
		public int DeliverOnUtcOffsetMiliseconds { get; set; }
		
		public int BoxesCount { get; set; }
		public int CasesCount { get; set; }

		public string ServiceArea { get; set; }
		public string ServiceAreaId { get; set; }

		public string DriverNote { get; set; }

		public string LatLng { get; set; }
		public int Position { get; set; }

		public string GeocodingLookupAddress { get; set; }

		public int Duration { get; set; }
		public int Distance { get; set; }

		/// <summary>
		/// DeliveryBoxes is a public field, not a property, and it stays null until assigned.
		/// </summary>
		public List<DeliveryBox> DeliveryBoxes;

		/// <summary>
		/// Uses OrderId when it has text, otherwise OfflineOrderId, otherwise an empty string.
		/// Example: OrderId null and OfflineOrderId "A7" gives "A7". The result is never null.
		/// </summary>
		public string ComputedOrderId
		{
			get
			{
				if (!string.IsNullOrEmpty(this.OrderId))
				{
					return OrderId;
				}
				
				if (!string.IsNullOrEmpty(this.OfflineOrderId))
				{
					return this.OfflineOrderId;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Like DeliveryBoxes, DeliveryPictures is a field that is null until assigned.
		/// </summary>
		public List<DeliveryPicture> DeliveryPictures;
	}
}
