/*
 * Inflates a horizontal product strip and binds it to the shared best-seller product list, so
 * every instance shows that same list. Finding the view and binding it run in one try block; any
 * failure is shown as an error dialog and the inflated view is still returned.
 */
using System;
using Android.OS;
using Android.Views;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// A best-seller carousel (the catalog has one above and one below its grid); the catalog
    /// reads its adapter back to refresh it.
    /// </summary>
    public class BestSellerFragment : BaseFragment
    {
        private AndroidX.RecyclerView.Widget.RecyclerView recBestSeller;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_best_seller, container, false);

            initControls(view);

            return view;
        }

        private void initControls(View view)
        {
            try
            {
                recBestSeller = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recBestSeller);
                // Horizontal and not reversed, so the tiles scroll sideways starting from the
                // first product, and the strip does not scroll vertically inside the page.
                recBestSeller.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(ParentActivity, AndroidX.RecyclerView.Widget.LinearLayoutManager.Horizontal, false));
                recBestSeller.SetAdapter(new BestSellerAdapter(ParentActivity, Resource.Layout.tile_product, BestSellerViewModel.Instance.BestSellerProducts));
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "BestSellerFragment.initControls");
            }
        }
    }
}
