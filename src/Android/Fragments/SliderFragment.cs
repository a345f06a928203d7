/*
 * Fills the home page's slide carousel. initControls binds a ViewPager to a SliderAdapter over the
 * slides the slider view model returns, and any failure is shown in the app's error dialog.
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
    /// The home page's slider; its pager shows the store's slides from the start.
    /// </summary>
    public class SliderFragment : BaseFragment
    {
        private AndroidX.ViewPager.Widget.ViewPager vpSlider;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_slider, container, false);

            initControls(view);

            return view;
        }

        private void initControls(View view)
        {
            try
            {
                vpSlider = view.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.carousel);
                // The adapter gets the parent activity as its context and the slide list as it
                // stands at this call. Slides are read only once, when the view is created.
                vpSlider.Adapter = new SliderAdapter(ParentActivity, SliderViewModel.Instance.GetSliders());
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SliderFragment.initControls");
            }
        }
    }
}
