using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace QUARENEX.Mobiles.Android.Custom
{
    /// <summary>
    /// The brand's styling of the catalog screens. A null answer means the brand keeps what the
    /// layout gives.
    /// </summary>
    public static class AppCustomStyles
    {
        public static void SetCatalogFragmentTitleStyle(FragmentActivity activity, TextView title, string text)
        {
            title.Text = text;
            title.SetTextAppearance(Resource.Style.AmpTextMediumBlackStyle);
        }

        public static void SetCatalogSpecialTitle(TextView title)
        {
            title.SetTextAppearance(Resource.Style.AmpTextMediumBlackStyle);
        }

        public static ViewStates? GetShopByDepartmentVisible()
        {
            return null;
        }

        /// <summary>
        /// The "shop by department" title shows on the home page only.
        /// </summary>
        public static ViewStates GetShopByDepartmentHomeVisible(bool isHomePage)
        {
            return isHomePage ? ViewStates.Visible : ViewStates.Gone;
        }

        public static Color? GetShoppableRecipeFragmentBackgroundColor()
        {
            return null;
        }
    }
}
