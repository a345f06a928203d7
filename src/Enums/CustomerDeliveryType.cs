namespace QUARENEX.Mobiles.Enums
{
    /// <summary>
    /// Values are explicit: Delivery = 0, Pickup = 1; Shipping is another name for Delivery.
    /// </summary>
    public enum CustomerDeliveryType
    {
        Delivery = 0,
        Pickup = 1,
        Shipping = Delivery
    }
}
