/*
 * Carries the shipping choices posted at checkout: an existing address id or a new address, week,
 * day, time slot, subscription flags, delivery type and service area.
 */
using Newtonsoft.Json;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class SaveShippingInfoModel
	{
		public AddressModel NewAddress { get; set; }
		public int shippingAddressId { get; set; }
		public int weekNumber { get; set; }
		public int dayOfWeek { get; set; }
		public int timeSlotId { get; set; }
		public int subscriptionId { get; set; }
		public bool IsSubscriptionEnabled { get; set; }
		public bool IsRequiredRenewal { get; set; }
		public int customerDeliveryType { get; set; }
		public int serviceAreaId { get; set; }

		/// <summary>
		/// Only dayOfWeek and timeSlotId default to -1. The other ints default to 0.
		/// </summary>
		public SaveShippingInfoModel()
		{
			dayOfWeek = -1;
			timeSlotId = -1;
		}
	}
}
