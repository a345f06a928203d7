/*
 * View data for checkout: the confirm step with cart, totals, warnings and out-of-stock options,
 * and the shipping-address step with saved addresses and a blank new address.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class CheckoutConfirmModel
    {
        /// <summary>
        /// Warnings starts as an empty list, so views can enumerate it before any warning is added.
        /// </summary>
        public CheckoutConfirmModel()
        {
            Warnings = new List<string>();
        }

        public string MinOrderTotalWarning { get; set; }

        public IList<string> Warnings { get; set; }
        public ShoppingCartModel ShoppingCartModel { get; set; }
        public OrderTotalsModel OrderTotalsModel { get; set; }
        public SelectList OutOfStockProductOptions { get; set; }
        public bool IsOnlyPickUpAllowed { get; set; }
    }


    public class CheckoutShippingAddressModel
    {
        /// <summary>
        /// The constructor creates every collection and child model up front, so a freshly built
        /// model binds without null checks on addresses or the change-section data.
        /// </summary>
        public CheckoutShippingAddressModel()
        {
            ExistingAddresses = new List<AddressModel>();
            NewAddress = new AddressModel();
            changeSectionModel = new ChangeSectionModel();
        }

        public IList<AddressModel> ExistingAddresses { get; set; }
        public AddressModel NewAddress { get; set; }
        public bool NewAddressPreselected { get; set; }
        public int defaultShippingAddressId { get; set; }
        public ChangeSectionModel changeSectionModel { get; set; }
        public string DeliveryDescription { get; set; }
        public bool IsInStorePickup { get; set; }
        public bool isDeliverOnSpecified { get; set; }
    }
}
