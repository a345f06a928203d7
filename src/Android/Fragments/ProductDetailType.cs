/*
 * Three detail kinds with implicit values: Product = 0, Recipe = 1, Catalog = 2.
 */
namespace QUARENEX.Mobiles.Android.Fragments
{
    public enum ProductDetailType
    {
        Product,
        Recipe,
        Catalog
    }
}
