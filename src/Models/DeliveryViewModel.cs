using System;
using System.Threading.Tasks;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Models
{
    /// <summary>
    /// The customer's delivery or pickup choice: type, address, service area and time slot, and
    /// the delivery settings and addresses the server offers for it.
    /// </summary>
    public class DeliveryViewModel
    {
        #region Fields

        static DeliveryViewModel _instance;
        CustomerDeliveryType? _selectedCustomerDeliveryType;

        #endregion

        #region Props

        public static DeliveryViewModel Instance => _instance ?? (_instance = new DeliveryViewModel());

        /// <summary>
        /// Null until settings are first loaded; a failed load keeps the previous settings.
        /// </summary>
        public DeliverySettingsModel DeliverySettingsModel { get; private set; }

        public CheckoutShippingAddressModel DeliveryAddressModel { get; private set; }

        /// <summary>
        /// One row per address of DeliveryAddressModel.ExistingAddresses, in the same order; for
        /// delivery a last "New Address" row follows.
        /// </summary>
        public SelectList AddressItems { get; private set; }

        public int SelectedAddressId { get; private set; }

        public int SelectedServiceAreaId { get; private set; }

        /// <summary>
        /// Until chosen here it follows the signed-in customer's saved type.
        /// </summary>
        public CustomerDeliveryType SelectedCustomerDeliveryType
        {
            get => _selectedCustomerDeliveryType ?? WorkContext.Instance.Customer?.CustomerDeliveryType ?? CustomerDeliveryType.Delivery;
            set => _selectedCustomerDeliveryType = value;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by DeliveryChange, for screens that show the chosen delivery.
        /// </summary>
        public event EventHandler<DeliverySettingsModel> DeliveryChanged;

        #endregion

        #region Constructor

        DeliveryViewModel()
        {
            AddressItems = new SelectList();
            SelectedServiceAreaId = -1;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ids of 0 or less leave the choice to the server (its default address or area).
        /// </summary>
        public async Task GetDeliverySettings(int addressId, int serviceAreaId)
        {
            SelectedAddressId = addressId;
            SelectedServiceAreaId = serviceAreaId;

            var model = await StoreClient.Instance.GetDeliverySettingsAsync(addressId, serviceAreaId, (int)SelectedCustomerDeliveryType);
            if (model != null)
            {
                DeliverySettingsModel = model;
                if (model.ServiceAreaId > 0)
                {
                    SelectedServiceAreaId = model.ServiceAreaId;
                }
            }
        }

        /// <summary>
        /// Reloads the settings for the current choice.
        /// </summary>
        public Task GetDeliverySettings()
        {
            return GetDeliverySettings(SelectedAddressId, SelectedServiceAreaId);
        }

        /// <summary>
        /// Reloads the settings for the choice the server keeps for the customer, whose delivery
        /// type the titles then read, falling back to the current choice when it has none.
        /// </summary>
        public async Task GetDeliverySettingsWithPreValues()
        {
            var current = await StoreClient.Instance.GetCurrentDeliveryInfo();
            if (current == null)
            {
                await GetDeliverySettings();
                return;
            }

            SelectedCustomerDeliveryType = (CustomerDeliveryType)current.SelectedDeliveryType;
            if (WorkContext.Instance.Customer != null)
            {
                WorkContext.Instance.Customer.CustomerDeliveryType = SelectedCustomerDeliveryType;
            }
            await GetDeliverySettings(current.SelectedAddressId, current.SelectedServiceAreaId);
        }

        public async Task GetSelectShippingAddresses(CustomerDeliveryType customerDeliveryType)
        {
            SelectedCustomerDeliveryType = customerDeliveryType;

            var model = await StoreClient.Instance.GetSelectShippingAddressAsync((int)customerDeliveryType);
            if (model == null)
            {
                return;
            }

            DeliveryAddressModel = model;
            SelectedAddressId = model.defaultShippingAddressId;

            var items = new SelectList();
            if (model.ExistingAddresses != null)
            {
                foreach (var address in model.ExistingAddresses)
                {
                    var text = string.Format("{0} {1}, {2}, {3}, {4}, {5}, {6}", address.FirstName, address.LastName, address.Address1, address.Address2, address.City, address.StateProvinceName, address.CountryName);
                    items.Add(new SelectListItem { Text = text, Value = address.Id.ToString(), Selected = address.Id == model.defaultShippingAddressId });
                }
            }
            if (customerDeliveryType == CustomerDeliveryType.Delivery)
            {
                items.Add(new SelectListItem { Text = "New Address" });
            }
            AddressItems = items;
        }

        /// <summary>
        /// Books week, day and slot for the current address and area. The day the server confirms
        /// becomes DeliverySettingsModel.DeliveryDate, which stays empty when it refuses; the
        /// settings are then reloaded for the booked day. All -1 clears the booking, except for a
        /// COOP delivery, whose fixed date the server books for -1.
        /// </summary>
        public async Task SetDeliveryDate(int weekNumber, int dayOfWeek, int timeSlotId)
        {
            var settings = DeliverySettingsModel;
            var isCoop = settings != null && settings.IsCOOP;

            if (weekNumber == -1 && dayOfWeek == -1 && timeSlotId == -1 && !isCoop)
            {
                await StoreClient.Instance.ResetDeliverySettingsAsync(SelectedAddressId, SelectedServiceAreaId);
                if (settings != null)
                {
                    settings.DeliveryDate = string.Empty;
                }
                return;
            }

            var content = await StoreClient.Instance.SetDeliveryDateAsync(weekNumber, dayOfWeek, timeSlotId, SelectedAddressId, SelectedServiceAreaId, (int)SelectedCustomerDeliveryType, settings != null && settings.isShipping);
            var result = JsonHelper.Deserialize<JsonOperationResult<string>>(content);
            var isBooked = result != null && result.Success;

            if (settings != null)
            {
                settings.DeliveryDate = isBooked ? result.Data : string.Empty;
            }

            if (isBooked)
            {
                if (WorkContext.Instance.Customer != null)
                {
                    WorkContext.Instance.Customer.CustomerDeliveryType = SelectedCustomerDeliveryType;
                }
                await GetDeliverySettings();
            }
        }

        public void DeliveryChange()
        {
            DeliveryChanged?.Invoke(this, DeliverySettingsModel);
        }

        #endregion
    }
}
