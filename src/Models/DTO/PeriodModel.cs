/*
 * Describes one Sunday-to-Saturday week, optionally moved forward by whole weeks, as a date range
 * with display text.
 */
using System;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class PeriodModel
	{
		public string Value { get; set; }
		public DateTime From { get; set; }
		public DateTime By { get; set; }

		public bool isSelected { get; set; }
		public int weekNumber { get; set; }

		private PeriodModel()
        {

		}
		public PeriodModel(bool isSelected, int nextWeekNumber = 0)
		{
			// DayOfWeek counts Sunday as 0, so From is this week's Sunday: on a Wednesday it is
			// today minus 3 days, and By is the following Saturday.
			int currentDayOfWeek = (int)DateTime.Today.DayOfWeek;
			this.From = DateTime.Today.AddDays(-currentDayOfWeek);
			this.By = this.From.AddDays(6);

			// Only positive values shift the range; 2 moves both ends 14 days ahead. Zero or a
			// negative value keeps the current week.
			if (nextWeekNumber > 0)
			{
				this.From = this.From.AddDays(7 * nextWeekNumber);
				this.By = this.By.AddDays(7 * nextWeekNumber);
			}

			this.Value = string.Format("{0} - {1}", this.From.ToShortDateString(), this.By.ToShortDateString());
			this.isSelected = isSelected;
			this.weekNumber = nextWeekNumber;
		}
	}
}
