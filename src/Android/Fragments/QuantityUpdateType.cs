/*
 * Direction of a quantity change, with values Add = 0 and Remove = 1.
 */
namespace QUARENEX.Mobiles.Android.Fragments
{
    public enum QuantityUpdateType
    {
        Add,
        Remove
    }
}
