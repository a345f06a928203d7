/*
 * Groups the time-slot cells of one calendar day with its labels, day of week, day of month and
 * week number.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class DayTimeSlotsModel
	{
		public string dayOfWeekLabel { get; set; }
		public string dayMonthLabel { get; set; }
		public int dayOfWeek { get; set; }
		public int dayOfMonth { get; set; }
		public int weekNumber { get; set; }
		public List<TimeSlotCellModel> timeSlots { get; set; }

		public DayTimeSlotsModel()
		{
			// Initialized so callers can add cells without a null check.
			this.timeSlots = new List<TimeSlotCellModel>();
		}
	}
}
