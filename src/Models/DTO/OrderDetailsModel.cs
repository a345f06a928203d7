/*
 * Order lines are nested in the order model as OrderDetailsModel.OrderItems. The three addresses
 * reuse AddressModel, and the delivery kind uses CustomerDeliveryType.
 */
using System.Collections.Generic;
using QUARENEX.Mobiles.Enums;

namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// A placed order as the order detail screen shows it; amounts are display strings.
    /// </summary>
    public class OrderDetailsModel
    {
        public int Id { get; set; }
        public string CreatedOnString { get; set; }
        public string OrderName { get; set; }
        public string OrderStatus { get; set; }
        public bool DisplayViewReceipt { get; set; }
        public AddressModel BillingAddress { get; set; }
        public AddressModel ShippingAddress { get; set; }
        public AddressModel PickupAddress { get; set; }
        public string PaymentMethod { get; set; }
        public string ShippingMethod { get; set; }
        public CustomerDeliveryType CustomerDeliveryType { get; set; }
        public string DeliverOn { get; set; }
        public string OrderSubtotalWithoutSavings { get; set; }
        public string OrderSubTotalDiscount { get; set; }
        public string OrderTotalDiscount { get; set; }
        public string YouSave { get; set; }
        public string Tax { get; set; }
        public string OrderShipping { get; set; }
        public string OrderTotal { get; set; }
        /// <summary>
        /// StoreAccountTotal and CardTotal are separate strings; nothing in this model adds them up
        /// or checks them against OrderTotal.
        /// </summary>
        public string StoreAccountTotal { get; set; }
        public string CardTotal { get; set; }
        public string PersonalShopperTip { get; set; }
        public string DriverTip { get; set; }
        public string OutOfStockProductOption { get; set; }
        public string SpecialInstruction { get; set; }
        public string DeliveryInstructions { get; set; }
        /// <summary>
        /// These flags are taken as given; nothing in this model derives them.
        /// </summary>
        public bool CanChangeOrder { get; set; }
        public bool IsReOrderAllowed { get; set; }
        public bool IsChatAllowed { get; set; }
        public bool CanCancel { get; set; }
        public List<OrderItems> ProductItems { get; set; }

        /// <summary>
        /// When the items are left unset, ProductItems is an empty list rather than null.
        /// </summary>
        public OrderDetailsModel()
        {
            ProductItems = new List<OrderItems>();
        }

        public class OrderItems
        {
            public int Id { get; set; }
            public string Sku { get; set; }
            public string ProductName { get; set; }
            public string ProductCategories { get; set; }
            public string AttributeInfo { get; set; }
            public string UnitPrice { get; set; }
            public string OldPrice { get; set; }
            /// <summary>
            /// SubTotal is the only numeric amount on a line; the prices beside it are strings.
            /// </summary>
            public decimal SubTotal { get; set; }
            public string SpecialPrice { get; set; }
            public bool IsSpecial { get; set; }
            public int Quantity { get; set; }
            public int LimitPerOrder { get; set; }
            public string CustomerNote { get; set; }
        }
    }
}
