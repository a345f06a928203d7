namespace QUARENEX.Mobiles.Android.Activities
{
    /// <summary>
    /// The product page's names. The page itself is shown in MainActivity's details panel
    /// (DetailsFragment, one ProductDetailFragment a product).
    /// </summary>
    public static class ProductDetailActivity
    {
        /// <summary>
        /// What the page's attribute lists (AttributeCheckboxListAdapter) report a checked or
        /// cleared value to.
        /// </summary>
        public interface OnCheckedChangeListener : Adapters.OnCheckedChangeListener
        {
        }
    }
}
