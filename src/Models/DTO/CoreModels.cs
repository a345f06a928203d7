/*
 * Defines view and data models for the shopping cart, account pages and deli menus. The cart
 * render model wraps a ClientShoppingCart. That cart's OrderState keeps the chosen delivery date
 * and time slot and turns them into title and label text based on the shipping type. Several
 * constructors create empty lists, so those collections start non-null. The account models pair
 * address, card and order lists with a navigation model.
 */
using System;
using System.Collections.Generic;
using QUARENEX.Mobiles.Helpers;

namespace QUARENEX.Mobiles.Models.DTO
{
	#region ShoppingCart
	public class ClientShoppingCartRenderModel
	{
		public ClientShoppingCart cart { get; set; }
		public bool IgnoreMinSubtotal { get; set; }
		public string ContinueUrl { get; set; }
		public bool EnableLastMinuteOrderUpdate { get; set; }
		public IList<string> Warnings { get; set; }

		/// <summary>
		/// ContinueUrl defaults to "#", and a new empty cart and warnings list are created, so a
		/// renderer can read them without null checks.
		/// </summary>
		public ClientShoppingCartRenderModel()
		{
			ContinueUrl = "#";
			cart = new ClientShoppingCart();
			Warnings = new List<string>();
		}
	}
	public class ClientShoppingCart
	{
		/// <summary>
		/// cartItems and ProductAttributesValues are virtual, so a subclass may override them.
		/// </summary>
		public virtual IList<ClientShoppingCartItem> cartItems { get; set; }
		public decimal MinNonSpecialsAmount { get; set; }
		public decimal MinSubtotal { get; set; }
		public bool IsSpecialsAvailable { get; set; }
		/// <summary>
		/// subtotalDiscount has no default and is null until set.
		/// </summary>
		public ClientShoppingCartDiscount subtotalDiscount { get; set; }
		public virtual List<ProductVariantAttributeValue> ProductAttributesValues { get; set; }
		public string CustomerCouponCode { get; set; }
		public bool CanAddMoreProducts { get; set; }

		public bool IsOrderUpdateMode { get; set; }
		/// <summary>
		/// OrderState is not created here and is null until assigned.
		/// </summary>
		public OrderState OrderState { get; set; }

		public ClientShoppingCart()
		{
			cartItems = new List<ClientShoppingCartItem>();
			ProductAttributesValues = new List<ProductVariantAttributeValue>();
		}
	}
	public class ClientShoppingCartDiscount
	{
		public bool IsPercentage { get; set; }
		public decimal Value { get; set; }
		public decimal MinSubtotal { get; set; }
	}
	public class OrderUpdateResult
	{
		public bool success { get; set; }
		public string error { get; set; } // error message
		public int orderId { get; set; }
	}
	public class OrderState
	{
		public DateTime DeliveryDate { get; set; }
		public DateTime DateTimeSlotFrom { get; set; }
		public DateTime DateTimeSlotBy { get; set; }
		public string Date { get; set; }
		public string TimeSlot { get; set; }
		public int ShippingType { get; set; }
		public bool IsAvailable { get; set; }

		/// <summary>
		/// Stores the date and slot bounds and formats Date with the current culture's short date
		/// pattern. IsAvailable is set to true only here.
		/// </summary>
		public OrderState(DateTime selectedDeliveryDate, DateTime from, DateTime by, int ShippingType, string TimeSlot)
		{
			DeliveryDate = selectedDeliveryDate;
			Date = selectedDeliveryDate.ToShortDateString();
			this.TimeSlot = TimeSlot;
			DateTimeSlotFrom = from;
			DateTimeSlotBy = by;
			this.ShippingType = ShippingType;
			this.IsAvailable = true;
		}

		/// <summary>
		/// Picks a title prefix from the shipping type and from how many calendar days ahead the
		/// delivery is. Ship-by-date and any unknown type use TextHelper strings and ignore the day
		/// count.
		/// </summary>
		public string GetDeliveryOnTitleText()
		{
			string title = string.Empty;
			// CompareTo uses the full date and time, so a delivery moment already past gives -1,
			// which falls to the "on" wording. Otherwise only the date parts are subtracted.
			// Example: now 18:00, delivery 09:00 next day gives 1, Tomorrow. Delivery 09:00 today
			// gives -1. A DeliveryDate holding midnight today also counts as past, so it gets "on"
			// rather than "Today".
			double dayDiff = DeliveryDate.CompareTo(DateTime.Now) < 0 ? -1 : (DeliveryDate.Date - DateTime.Now.Date).TotalDays;
			switch (ShippingType)
			{
				case (int)EnumShippingType.Delivery:
					// Exact comparison with 0 and 1 works because subtracting two dates gives a
					// whole number of days.
					if (dayDiff == 0)
					{
						title = "Deliver Today: ";
					}
					else if (dayDiff == 1)
					{
						title = "Deliver Tomorrow: ";
					}
					else
					{
						title = "Deliver on: ";
					}
					break;
				case (int)EnumShippingType.PickUp:
					if (dayDiff == 0)
					{
						title = "Pick Up Today: ";
					}
					else if (dayDiff == 1)
					{
						title = "Pick Up Tomorrow: ";
					}
					else
					{
						title = "Pick Up on: ";
					}
					break;
				case (int)EnumShippingType.ShipsByDate:
					title = TextHelper.ShipOnTitle;
					break;

				default:
					title = TextHelper.DeliverOnTitleDefault;
					break;
			}
			return title;
		}

		public string GetDeliveryOn()
		{
			// Produces the abbreviated weekday, the abbreviated month and the day without a
			// leading zero, then three spaces and the slot text. Names follow the current culture.
			return DeliveryDate.ToString("ddd, MMM d") + "   " + TimeSlot;
		}
	}
	#endregion
	#region AccountInfo
	public class CustomerAddressListModel
	{
		/// <summary>
		/// Addresses starts empty, and NavigationModel stays null until set.
		/// </summary>
		public CustomerAddressListModel()
		{
			Addresses = new List<AddressModel>();
		}
		public IList<AddressModel> Addresses { get; set; }
		public CustomerNavigationModel NavigationModel { get; set; }
	}

	public class CustomerAddressEditModel
	{
		public AddressModel Address { get; set; }
		public CustomerNavigationModel NavigationModel { get; set; }
		public string Error { get; set; }
		public bool isError { get; set; }
	}

	public class CustomerCardListModel
	{
		public CustomerCardListModel()
		{
			CCList = new List<CreditCardModels>();
		}

		public IList<CreditCardModels> CCList { get; set; }

		public CustomerNavigationModel NavigationModel { get; set; }
		public bool StoreCreditCardData { get; set; }
	}

	/// <summary>
	/// Every card field is a string, including month and year, so no numeric range is enforced
	/// here.
	/// </summary>
	public class CreditCardModels : BaseNopEntityModel
	{
		public int CustomerId { get; set; }
		public string CCHolder { get; set; }
		public string CCType { get; set; }
		public string CCNumber { get; set; }
		public string CCExpirationMonth { get; set; }
		public string CCExpirationYear { get; set; }
		public string CCV { get; set; }
	}

	public class StateModel
	{
		public int id { get; set; }
		public string name { get; set; }
		public string territory { get; set; }
	}

	public class CustomerOrderListModel
	{
		/// <summary>
		/// All three lists start empty, and NavigationModel stays null.
		/// </summary>
		public CustomerOrderListModel()
		{
			Orders = new List<OrderDetailsModel>();
			RecurringOrders = new List<RecurringOrderModel>();
			CancelRecurringPaymentErrors = new List<string>();
		}

		public IList<OrderDetailsModel> Orders { get; set; }

		public IList<RecurringOrderModel> RecurringOrders { get; set; }
		public IList<string> CancelRecurringPaymentErrors { get; set; }

		public CustomerNavigationModel NavigationModel { get; set; }
	}
	public class ReceiptModel
	{
		public string Body { get; set; }
	}
	#endregion
	#region Menu

	/// <summary>
	/// DeliMenu and DeliMenuModel declare the same properties but are separate types, so values
	/// must be copied between them.
	/// </summary>
	public class DeliMenu
	{

		#region Properties

		public Int32 Id { get; set; }
		public Int32 PictureId { get; set; }
		public Int32 StoreId { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// The validity bounds are DateTime values. DateFromStr and DateToStr are separate strings
		/// set independently of them.
		/// </summary>
		public DateTime ValidFromUtc { get; set; }
		public DateTime ValidToUtc { get; set; }
		public string Description { get; set; }
		public bool IsEnabled { get; set; }
		public string Rewrite { get; set; }
		public string Url { get; set; }
		public int PictureWidth { get; set; }
		public int PictureHeight { get; set; }
		public string PictureUrl { get; set; }
		public string DateFromStr { get; set; }
		public string DateToStr { get; set; }

		#endregion
	}

	public class DeliMenuModel
	{
		#region Properties

		public Int32 Id { get; set; }
		public Int32 PictureId { get; set; }
		public Int32 StoreId { get; set; }
		public string Name { get; set; }
		public DateTime ValidFromUtc { get; set; }
		public DateTime ValidToUtc { get; set; }
		public string Description { get; set; }
		public bool IsEnabled { get; set; }
		public string Rewrite { get; set; }
		public string Url { get; set; }
		public int PictureWidth { get; set; }
		public int PictureHeight { get; set; }
		public string PictureUrl { get; set; }
		public string DateFromStr { get; set; }
		public string DateToStr { get; set; }

		#endregion
	}

	/// <summary>
	/// Links a product to a deli menu section through DeliMenuSectionId, with a Position value and
	/// picture fields.
	/// </summary>
	public class Product
	{
		#region Properties
		public Int32 DeliMenuSectionId { get; set; }
		public Int32 ProductId { get; set; }
		public string ProductName { get; set; }
		public Int32 PictureId { get; set; }
		public int Position { get; set; }
		public string PictureUrl { get; set; }

		#endregion
	}
	public class DeliMenuSectionModel
	{
		public Int32 Id { get; set; }
		public Int32 DeliMenuId { get; set; }
		public string Name { get; set; }
		public int Position { get; set; }
		/// <summary>
		/// Products and productsList are two separate lists, and neither is initialized;
		/// productsList holds sPM items.
		/// </summary>
		public List<Product> Products { get; set; }
		public List<sPM> productsList { get; set; }
	}
	#endregion
}
