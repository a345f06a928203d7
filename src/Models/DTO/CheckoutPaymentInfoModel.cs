/*
 * Groups what a checkout payment step needs: the action and controller to post to, saved billing
 * addresses and cards, a new billing address form, and select lists for card type and expiry.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class CheckoutPaymentInfoModel
	{
		public string PaymentInfoActionName { get; set; }
		public string PaymentInfoControllerName { get; set; }
		public RouteValueDictionary PaymentInfoRouteValues { get; set; }

		public bool DisplayOrderTotals { get; set; }

		public List<AddressModel> BilingAddresses { get; set; }

		public List<CreditCardModels> CreditCards { get; set; }

		public AddressModel NewBillingAddress { get; set; }
		public List<SelectListItem> CreditCardTypes { get; set; }

		public List<SelectListItem> ExpireYears { get; set; }
		public List<SelectListItem> ExpireMonths { get; set; }
	}

	/// <summary>
	/// Holds route values as a plain list of objects with no keys, so each value is found by
	/// position only.
	/// </summary>
	public class RouteValueDictionary : List<object>
	{
	}
}
