/*
 * Shows a grid of banners taken from the shared theme when its banner section is active, and an
 * empty layout otherwise. OnCreateView picks the layout and wires the grid only in the active
 * case. Any failure while setting up the grid is reported through an error dialog on the hosting
 * activity, which the base class records.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class BannerFragment : BaseFragment
    {
        private GridView gridBanners;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = (CustomThemes.Instance.Banners.IsActive)
                ? inflater.Inflate(Resource.Layout.frag_banner, container, false)
                : inflater.Inflate(Resource.Layout.frag_empty, container, false);

            if (CustomThemes.Instance.Banners.IsActive)
            {
                // The grid lookup runs only against the banner layout, so the empty layout is
                // never searched for it.
                initControls(view);
            }

            return view;
        }

        private void initControls(View view)
        {
            try
            {
                gridBanners = view.FindViewById<GridView>(Resource.Id.gridBanners);
                // If the lookup returns null, the resulting exception is caught below and shown as
                // a dialog instead of crashing.
                gridBanners.Adapter = new BannerAdapter(view.Context, CustomThemes.Instance.Banners.BannersGroup);
            }
            catch (Exception ex)
            {
                // ParentActivity is already set at this point, because the base OnCreateView call
                // at the top of OnCreateView assigns it.
                DialogHelper.ShowErrorDialog(this.ParentActivity, this.ParentActivity, ex, "BannerFragment.initControls");

            }

        }
    }
}
