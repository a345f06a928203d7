/*
 * Summarizes one delivery trip: driver, order, box and case counts, status, and the load, start
 * and finish times as text and as milliseconds. It also holds the return-leg distance and duration
 * and the driver's last position. DriverShortName shortens the driver's name for display.
 */
using System;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class DeliveryTripInfoModel
	{
		public int Id { get; set; }

		public string DriverName { get; set; }
		public int DriverId { get; set; }

		public int OrdersCount { get; set; }

		public int BoxesCount { get; set; }
		public int CasesCount { get; set; }

		public string Status { get; set; }
		public DeliveryTripStatus StatusId { get; set; }

		public string CreatedOn { get; set; }
		public string DeliveryDate { get; set; }

		public string LoadedOn { get; set; }
		public double LoadedOnMiliseconds { get; set; }
		public int LoadedOnUtcOffsetMiliseconds { get; set; }

		public string StartedOn { get; set; }
		public double StartedOnMiliseconds { get; set; }
		public int StartedOnUtcOffsetMiliseconds { get; set; }

		public string FinishedOn { get; set; }
		public double FinishedOnMiliseconds { get; set; }

		public int WayBackDistance { get; set; }
		public int WayBackDuration { get; set; }

		public string LastDeliveryManPosition { get; set; }

		public bool AvoidTolls { get; set; }


		/// <summary>
		/// Keeps the first word and adds the first letter of the second word and a period. "First
		/// Last" gives "First L.", and "First" gives "First". A double space makes split[1] empty,
		/// so "First  Last" gives "First". A null DriverName throws.
		/// </summary>
		public string DriverShortName
		{
			get
			{
				string[] split = DriverName.Split(new Char[] { ' ' });
				var result = "";

				// String.Split always returns at least one element, so this branch always runs. An
				// empty name gives "".
				if (split.Length >= 1)
					result += split[0];
				if (split.Length > 1 && split[1].Length > 0)
				{
					result += " ";
					result += split[1][0].ToString();
					result += ".";
				}

				return result;
			}
		}
	}
}
