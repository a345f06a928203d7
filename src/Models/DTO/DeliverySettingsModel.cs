/*
 * Gathers a customer's delivery or pickup choice: service area, validity period, time-slot presets
 * and lists, the selected day, week and slot, and flags for shipping, same-day, next-day, co-op
 * and in-store pickup. Its text methods build the label for the chosen fulfilment.
 * GetDeliveryOnFullText joins two parts. GetDeliveryOnTitleText picks a heading from the
 * customer's delivery type and flags. GetDeliveryOnDateTimeText picks the stored date or the
 * shipping text.
 */
using System;
using System.Collections.Generic;

using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Enums;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class DeliverySettingsModel
	{
		//Service area
		public int ServiceAreaId { get; set; }
		public string ServiceAreaName { get; set; }
		public SelectList ServiceAreaList { get; set; }

		public DateTime StartOn { get; set; }
		public DateTime ExpireOn { get; set; }
		public bool IsNeverExpire { get; set; }
		public string ExpiryText { get; set; }
		public bool MakeAsDefaultAfterApplying { get; set; }

		public string ShortDescription { get; set; }

		//Changed
		public int UpdatedByUserId { get; set; }
		public DateTime UpdatedOn { get; set; }
		public string UpdtedByText { get; set; }

		public bool RemoveAfterTheExpiration { get; set; }

		//Time slots
		public List<DayTimeSlotsModel> TimeSlotsPresets { get; set; }

		public IList<DeliveryTimeSlotModel> TimeSlotsList { get; set; }

		public IList<PeriodModel> DeliveryPeriods { get; set; }

		public bool isError { get; set; }
		public string errorText { get; set; }
		public bool isShipping { get; set; }
		public int selectedDayOfWeek { get; set; }
		public int selectedWeekNumber { get; set; }
		public int selectedTimeSlotId { get; set; }

		public int weekNumber { get; set; }

		public string DeliveryDate { get; set; }
		public bool HideTime { get; set; }

		public bool isBuildIn { get; set; }

		public bool isZipNotServiced { get; set; }

		public int blockWeeks { get; set; }

		public bool blockNextButton { get; set; }

		public string DeliveryOnDate { get; set; }
		public string DeliveryOnTime { get; set; }

		public bool IsDeliveryToday { get; set; }
		public bool IsDeliveryTomorrow { get; set; }

		public string DeliveryDescription { get; set; }

		public string Today { get; set; }
		public string Tomorrow { get; set; }

		public bool IsCOOP { get; set; }
		public string COOPAddress { get; set; }
		public string SelectedPeriodWeek { get; set; }

		public string DeliverAction { get; set; }
		public string CheckoutNotice { get; set; }

		public string CoopDeliveryDate { get; set; }

		public bool IsWeeklyDelivery { get; set; }

		public bool IsInStorePickup { get; set; }
		public string InStorePickupAddress { get; set; }

		public bool IsShowSpecials { get; set; }

		public bool IsAvailable { get; set; }



		/// <summary>
		/// Collections are created up front so views can enumerate them on a new model.
		/// blockNextButton is set to false explicitly, and the action text defaults to "Deliver".
		/// </summary>
		public DeliverySettingsModel()
		{
			TimeSlotsPresets = new List<DayTimeSlotsModel>();
			ServiceAreaList = new SelectList();
			TimeSlotsList = new List<DeliveryTimeSlotModel>();
			DeliveryPeriods = new List<PeriodModel>();
			this.blockNextButton = false;
			this.DeliverAction = "Deliver";
		}

		/// <summary>
		/// The title part always ends in a newline, so the result spans two lines. For example, a
		/// pickup customer with IsDeliveryToday set and DeliveryDate "Friday" gets "Pick Up Today:
		/// \nFriday".
		/// </summary>
		public string GetDeliveryOnFullText(bool isFullDateTime)
		{
			string res = string.Empty;
			res += this.GetDeliveryOnTitleText();
			res += this.GetDeliveryOnDateTimeText(isFullDateTime);

			return res;
		}

		public string GetDeliveryOnDateTimeText(bool isFullDateTime = false)
		{
			string res = string.Empty;
			try
			{
				// Shipping takes precedence: when isShipping is set, DeliveryDate is ignored and
				// the shipping text is used.
				if (!string.IsNullOrEmpty(this.DeliveryDate) && !this.isShipping)
				{
					res = this.DeliveryDate;
				}
				else if (this.isShipping)
				{
					res = TextHelper.ShipOnValue;
				}
				else
				{
					// Reached only when not shipping and DeliveryDate is null or empty.
					res = "Not specified";
				}
			}
			catch
			{
				// Any exception while choosing the text gives the same fallback, so this method
				// does not throw to its caller.
				res = "Not specified";
			}

			return res;
		}

		public string GetDeliveryOnTitleText()
		{
			string res = string.Empty;
			// Pickup customers are checked first, so isShipping does not affect their heading. For
			// other customers, shipping outranks the today and tomorrow flags. If both
			// IsDeliveryToday and IsDeliveryTomorrow are set, today wins.
			if (WorkContext.Instance.Customer.CustomerDeliveryType == CustomerDeliveryType.Pickup)
			{
				if (this.IsDeliveryToday)
				{
					res = "Pick Up Today: ";
				}
				else if (this.IsDeliveryTomorrow)
				{
					res = "Pick Up Tomorrow: ";
				}
				else
				{
					res = "Pick Up on: ";
				}
			}
			else
			{
				if (this.isShipping)
				{
					res = TextHelper.ShipOnTitle;
				}
				else if (this.IsDeliveryToday)
				{
					res = "Deliver Today: ";
				}
				else if (this.IsDeliveryTomorrow)
				{
					res = "Deliver Tomorrow: ";
				}
				else
				{
					res = "Deliver on: ";
				}
			}
			// Appended in every branch so the date text that follows starts on its own line.
			res += "\n";

			return res;
		}
	}
}
