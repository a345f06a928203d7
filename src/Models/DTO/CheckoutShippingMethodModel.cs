/*
 * Lists the shipping methods offered at checkout, each with its rate computation system name,
 * text, fee and selected flag, plus warnings.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class CheckoutShippingMethodModel
	{
		/// <summary>
		/// Both lists start empty, not null, so callers can add or loop right away.
		/// </summary>
		public CheckoutShippingMethodModel()
		{
			this.ShippingMethods = new List<ShippingMethodModel>();
			this.Warnings = new List<string>();
		}

		public List<ShippingMethodModel> ShippingMethods { get; set; }
		public List<string> Warnings { get; set; }

		public class ShippingMethodModel
		{
			public string ShippingRateComputationMethodSystemName { get; set; }
			public string Name { get; set; }
			public string Description { get; set; }
			public string Fee { get; set; }
			public bool Selected { get; set; }
		}
	}
}
