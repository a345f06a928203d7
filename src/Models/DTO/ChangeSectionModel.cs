/*
 * Carries the delivery date, time and action label for a change section; the constructor sets the
 * action label to "Deliver" by default.
 */
using Newtonsoft.Json;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class ChangeSectionModel
	{
		public string DeliveryOnDate { get; set; }
		public bool IsDeliveryToday { get; set; }
		public bool IsDeliveryTomorrow { get; set; }
		public bool HideTime { get; set; }
		public string DeliveryOnTime { get; set; }
		public string DeliverAction { get; set; }
		public ChangeSectionModel()
		{
			DeliverAction = "Deliver";
		}
	}
}
