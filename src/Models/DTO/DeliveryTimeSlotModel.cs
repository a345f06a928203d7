/*
 * Builds display models for delivery time slots from a DeliveryTimeSlot's hours and minutes.
 * DeliveryTimeSlotModel keeps the slot, 12-hour start and end labels, a duration taken from the
 * minute-level difference, and the raw hour and minute values as strings. TimeSlotCellModel keeps
 * only a combined 12-hour range label and an active flag for one calendar cell. Both use the same
 * hour conversion.
 */
using System;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class DeliveryTimeSlotModel : BaseNopEntityModel
	{
		public string StartTime { get; set; }
		public string EndTime { get; set; }
		public bool NotAvailable { get; set; }
		public bool Available
		{
			get { return (NotAvailable == false); }
		}

		public DeliveryTimeSpan Duration { get; set; }
		public string selectedStartTimeHr { get; set; }
		public string selectedStartTimeMin { get; set; }
		public string selectedEndTimeHr { get; set; }
		public string selectedEndTimeMin { get; set; }

		public DeliveryTimeSlot TimeSlot { get; set; }

		public SelectList HoursList { get; set; }
		public SelectList MinutesList { get; set; }

		public DeliveryTimeSlotModel() { }

		public DeliveryTimeSlotModel(DeliveryTimeSlot timeSlot)
		{
			this.Id = timeSlot.Id;
			this.TimeSlot = timeSlot;
			if (this.TimeSlot != null)
			{
				string startHours = "AM", endHours = "AM";
				int sthr = this.TimeSlot.StartHr, endhr = this.TimeSlot.EndHr;
				// Hours above 12 drop by 12 and become PM, 12 stays "12 PM", and lower hours stay
				// AM. So 13 gives "1 PM", 9 gives "9 AM" and 0 gives "0 AM". Minutes are not shown
				// in these labels.
				if (sthr > 12)
				{
					sthr -= 12;
					startHours = "PM";
				}
				else if (sthr == 12)
				{
					startHours = "PM";
				}
				if (endhr > 12)
				{
					endhr -= 12;
					endHours = "PM";
				}
				else if (endhr == 12)
				{
					endHours = "PM";
				}
				this.StartTime = string.Format("{0} {1}", sthr, startHours);
				this.EndTime = string.Format("{0} {1}", endhr, endHours);

				// Uses full 24-hour times with minutes: 9:30 to 11:00 gives 1 hour 30 minutes, and
				// an end before the start gives a negative span.
				var startTime = new TimeSpan(this.TimeSlot.StartHr, this.TimeSlot.StartMin, 0);
				var endTime = new TimeSpan(this.TimeSlot.EndHr, this.TimeSlot.EndMin, 0);
				this.Duration = new DeliveryTimeSpan(endTime - startTime);

				// Stored as 24-hour numbers, not as the 12-hour labels above.
				this.selectedStartTimeHr = this.TimeSlot.StartHr.ToString();
				this.selectedStartTimeMin = this.TimeSlot.StartMin.ToString();
				this.selectedEndTimeHr = this.TimeSlot.EndHr.ToString();
				this.selectedEndTimeMin = this.TimeSlot.EndMin.ToString();
			}

			this.HoursList = new SelectList();
			this.MinutesList = new SelectList();
		}
	}

	public class TimeSlotCellModel : BaseNopEntityModel
	{
		public DeliveryTimeSlot TimeSlot { get; set; }

		public bool IsActive { get; set; }

		public string Duration { get; set; }

		public string TimeSlotDateTime { get; set; }

		public TimeSlotCellModel(DeliveryTimeSlot TimeSlot, bool IsActive)
		{
			// A null slot leaves the cell with Id 0, no slot, IsActive false and a null Duration.
			if (TimeSlot == null)
			{
				return;
			}

			this.Id = TimeSlot.Id;
			this.TimeSlot = TimeSlot;
			this.IsActive = IsActive;

			if (this.TimeSlot != null)
			{
				string startHours = "AM", endHours = "AM";
				int sthr = this.TimeSlot.StartHr, endhr = this.TimeSlot.EndHr;
				if (sthr > 12)
				{
					sthr -= 12;
					startHours = "PM";
				}
				else if (sthr == 12)
				{
					startHours = "PM";
				}
				if (endhr > 12)
				{
					endhr -= 12;
					endHours = "PM";
				}
				else if (endhr == 12)
				{
					endHours = "PM";
				}

				// For example, StartHr 9 and EndHr 13 give "9 AM - 1 PM".
				this.Duration = string.Format("{0} {1} - {2} {3}", sthr, startHours, endhr, endHours);
			}
		}
	}
}
