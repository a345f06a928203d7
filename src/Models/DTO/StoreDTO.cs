/*
 * Describes one store for the client: its names, address, location and phone, whether it is closed
 * or enabled for the current customer, whether delivery and pickup are allowed, and button texts.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class StoreDTO
    {
        public int Id { get; set; }

        public string StoreName { get; set; }

        public string StoreSystemName { get; set; }

        public bool IsEnabledForCurrentCustomer { get; set; }

        public bool IsClosed { get; set; }

        public string SiteMessage { get; set; }

        public string SA { get; set; }

        public string StoreAddress { get; set; }

        public string StoreLocation { get; set; }

        public string StorePhone { get; set; }

        public string SeoLocation { get; set; }

        /// <summary>
        /// These two flags are independent, so a store can allow delivery, pickup, both or neither.
        /// </summary>
        public bool IsAllowedDelivery { get; set; }

        public bool IsAllowedPickup { get; set; }

        public bool IsShowDiscountBox { get; set; }

        public string DeliveryButtonText { get; set; }

        public string PickupButtonText { get; set; }
    }
}
