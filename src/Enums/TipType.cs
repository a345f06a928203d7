/*
 * Tip recipients with fixed values: Shopper = 0 and Driver = 1.
 */
namespace QUARENEX.Mobiles.Enums
{
    public enum TipType
    {
        Shopper = 0,
        Driver = 1
    }
}
