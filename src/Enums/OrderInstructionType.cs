/*
 * Values start at 1, so the default value 0 names no member.
 */
namespace QUARENEX.Mobiles.Enums
{
    public enum OrderInstructionType
    {
        Shopper = 1,
        Cashier = 2,
        Delivery = 3,
        AcceptanceNotice = 4
    }
}
