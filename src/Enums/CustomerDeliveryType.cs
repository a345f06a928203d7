namespace QUARENEX.Mobiles.Enums
{
    /// <summary>
    /// Values are explicit: Delivery = 0, Pickup = 1, Shipping = 2.
    /// </summary>
    public enum CustomerDeliveryType
    {
        Delivery = 0,
        Pickup = 1,
        Shipping = 2
    }
}
