/*
 * Holds the current customer's profile fields, copied one to one from a CustomerModel. A null
 * model leaves every field at its default, the same as the parameterless constructor.
 */
using System;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Models;
using Plugin.DeviceInfo;

namespace QUARENEX.Mobiles.Services.Contexts
{
	public class CustomerInfo
	{
		public string Email { get; set; }
		public string Phone { get; set; }
		public string Name { get; set; }
		public string FullName { get; set; }
		public DateTime? SelectedDeliveryDate { get; set; }
		public bool IsGuest { get; set; }
		public bool IsAdmin { get; set; }
		public bool IsAppTester { get; set; }
		public int Id { get; set; }
		/// <summary>
		/// This is taken from the model as it is, and stays at the enum's default value when no
		/// model is supplied.
		/// </summary>
		public CustomerDeliveryType CustomerDeliveryType { get; set; }

		public CustomerInfo() { }
		
		public CustomerInfo(CustomerModel model)
        {
			if (model == null)
				return;

			Id = model.Id;
			Email = model.Email;
			Phone = model.Phone;
			Name = model.Name;
			FullName = model.FullName;
			SelectedDeliveryDate = model.SelectedDeliveryDate;
			IsGuest = model.IsGuest;
			IsAdmin = model.IsAdmin;
			IsAppTester = model.IsAppTester;
			CustomerDeliveryType = model.CustomerDeliveryType;
		}
	}
}
