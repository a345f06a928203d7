using System.Collections.Generic;
using QUARENEX.Mobiles.Enums;

namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// The server's cart as the confirm step shows it, with the review of addresses and methods.
    /// </summary>
    public class ShoppingCartModel
    {
        public List<ShoppingCartItemModel> Items { get; set; }
        public OrderReviewDataModel OrderReviewData { get; set; }

        public ShoppingCartModel()
        {
            Items = new List<ShoppingCartItemModel>();
        }

        public class ShoppingCartItemModel
        {
            public int Id { get; set; }
            public int ProductId { get; set; }
            public string Sku { get; set; }
            public string ProductName { get; set; }
            public string ProductCategory { get; set; }
            public string AttributeInfo { get; set; }
            public string UnitPrice { get; set; }
            public string OldPrice { get; set; }
            public string SubTotal { get; set; }
            public string SpecialPrice { get; set; }
            public bool IsSpecial { get; set; }
            public int Quantity { get; set; }
            public int LimitPerOrder { get; set; }
            public string CustomerNote { get; set; }
            public decimal UnitPriceValue { get; set; }
            public decimal SubTotalValue { get; set; }
            public decimal SpecialPriceValue { get; set; }
        }

        public class OrderReviewDataModel
        {
            public AddressModel BillingAddress { get; set; }
            public AddressModel ShippingAddress { get; set; }
            public AddressModel PickupAddress { get; set; }
            public string PaymentMethod { get; set; }
            public string ShippingMethod { get; set; }
            public CustomerDeliveryType CustomerDeliveryType { get; set; }
            public string DeliveryOnDate { get; set; }
            public string DeliveryOnTime { get; set; }
        }
    }

    public class OrderTotalsModel
    {
        public string SubTotal { get; set; }
        public string SubTotalDiscount { get; set; }
        public string OrderTotalDiscount { get; set; }
        public string ShippingDiscount { get; set; }
        public string YouSave { get; set; }
        public string Shipping { get; set; }
        public decimal ShippingValue { get; set; }
        public string Tax { get; set; }
        public decimal TaxValue { get; set; }
        public string OrderTotal { get; set; }
        public decimal OrderTotalValue { get; set; }
        public string StoreAccountTotal { get; set; }
        public decimal StoreAccountTotalValue { get; set; }
        public string CardTotal { get; set; }
        public decimal CardTotalValue { get; set; }
        public string SelectedShippingMethod { get; set; }
        public int SubscriptionMode { get; set; }
        public string SubscriptionPrice { get; set; }
        public bool RequiresShipping { get; set; }
    }
}
