/*
 * Map choices with fixed values: Apple = 0, Google = 1, Waze = 2.
 */
namespace QUARENEX.Mobiles.Enums
{
    public enum MapType
    {
        Apple = 0,
        Google = 1,
        Waze = 2
    }
}
