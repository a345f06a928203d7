/*
 * Pages a slider of banners. Each page is an inflated image view loaded by Glide, added to the
 * container and returned as the page's own key, and removed again when the pager destroys it.
 * Tapping a page goes through OpenSlide, which records the click for analytics and then routes by
 * the slide. Internal slides with holders go to MainActivity or to the product catalog view model,
 * and other slides with a target link open through a view intent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Pages of the home slider, one image each. A slide linking into the catalog opens that
    /// catalog page (or the deli menu); any other link opens in the browser.
    /// </summary>
    public class SliderAdapter : PagerAdapter
    {
        Context _context;
        IList<BannerDTO> _sliders;

        public SliderAdapter(Context context, IList<BannerDTO> sliders)
        {
            _context = context;
            _sliders = sliders;
        }

        public override int Count => _sliders == null ? 0 : _sliders.Count;

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            // InstantiateItem returns the view itself as the page key, so the key and the view are
            // the same object.
            return view == @object;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var imageView = (ImageView)LayoutInflater.From(_context).Inflate(Resource.Layout.item_banner, container, false);
            BannerDTO slide = _sliders[position];

            Glide.With(_context)
                .Load(ImageHelper.GetImageUrl(slide.ImageUrl))
                .Apply(RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder))
                .Into(imageView);

            // The handler captures this page's slide, not its position, so it keeps pointing at
            // the banner it was built for.
            imageView.Click += (sender, e) => OpenSlide(_context, slide);
            container.AddView(imageView);
            return imageView;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            container.RemoveView((View)@object);
        }

        /// <summary>
        /// Also opens the banners' links, once BannerAdapter has resolved them as slides are.
        /// </summary>
        public static void OpenSlide(Context _context, BannerDTO slide)
        {
            try
            {
                AnalyticsHelper.Instance.TrackBannerClick(slide.AdvertiserName, slide.Id.ToString(), slide.TargetHref);

                // Only the first holder's parameter type picks the route; an internal slide
                // without holders falls through to the link branch below.
                if (slide.IsInternal && slide.Holders != null && slide.Holders.Count > 0)
                {
                    // The context must be a MainActivity in this branch and the next; otherwise
                    // the cast throws and the catch shows an error dialog.
                    if (slide.Holders[0].Parameter.Type == AjaxFilterParameterType.DeliMenu)
                    {
                        ((MainActivity)_context).OpenDeliMenu(slide.Holders[0]);
                        return;
                    }
                    // The recipe catalog is loaded by its own view model, which AddParameters
                    // leaves alone.
                    if (slide.Holders[0].Parameter.Type == AjaxFilterParameterType.RecipeCatalog)
                    {
                        ((MainActivity)_context)._catalogFragment.GetRecipes();
                        return;
                    }

                    // The flag is set before AddParameters, and all holders are passed in their
                    // order.
                    ProductCatalogViewModel.Instance.IsFromSlider = true;
                    ProductCatalogViewModel.Instance.AddParameters(slide.Holders.ToList());
                }
                else if (!string.IsNullOrEmpty(slide.TargetHref))
                {
                    var uri = global::Android.Net.Uri.Parse(slide.TargetHref);
                    // Opens the link with whatever app handles ACTION_VIEW for that URI, usually
                    // the browser.
                    _context.StartActivity(new Intent(Intent.ActionView, uri));
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "SliderAdapter.OpenSlide");
            }
        }
    }
}
