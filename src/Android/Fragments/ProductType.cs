/*
 * Implicit values: InQty = 0, InCase = 1 and Other = 2.
 */
namespace QUARENEX.Mobiles.Android.Fragments
{
    public enum ProductType
    {
        InQty,
        InCase,
        Other
    }
}
