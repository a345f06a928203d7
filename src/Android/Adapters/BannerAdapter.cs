/*
 * Shows one banner group's images from the BannerViewModel singleton, loaded with Glide. Counts
 * and items are read fresh from the view model on every call, and the adapter redraws when the
 * view model raises its update event. Image views are reused, and the position stored in each
 * view's Tag lets a single click handler open whichever banner the view currently shows. The first
 * tap resolves the banner's link into catalog filter holders and caches them on the banner.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.UrlParser;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Grid of the group's advertising banners (at most BannerViewModel.AdsBannerCount). A tap
    /// opens the banner's link as a slide's: a catalog page in the app, any other in the browser.
    /// The grid refreshes when the banners are reloaded.
    /// </summary>
    public class BannerAdapter : BaseAdapter<BannerDTO>
    {
        Context _context;
        /// <summary>
        /// The key used to fetch this adapter's banners from the view model.
        /// </summary>
        string _bannerGroup;

        public BannerAdapter(Context context, string bannerGroup)
        {
            _context = context;
            _bannerGroup = bannerGroup;
            // The subscription is dropped in bannersUpdated once the activity is finishing.
            BannerViewModel.Instance.OnBannersListUpdated += bannersUpdated;
        }

        /// <summary>
        /// The view model outlives the screen, so a grid whose activity has finished stops listening.
        /// </summary>
        private void bannersUpdated(object sender, BannersModelDTO model)
        {
            // The context is cast to Activity here so that finishing can be checked and the redraw
            // posted to the UI thread.
            var activity = (Activity)_context;
            if (activity.IsFinishing)
            {
                BannerViewModel.Instance.OnBannersListUpdated -= bannersUpdated;
                return;
            }
            activity.RunOnUiThread(NotifyDataSetChanged);
        }

        /// <summary>
        /// Read from the view model on every access, so Count and the indexer always see the latest
        /// banners.
        /// </summary>
        private IList<BannerDTO> banners => BannerViewModel.Instance.GetBannersModel(_bannerGroup).imageBanners;

        /// <summary>
        /// For example, 5 banners with AdsBannerCount 4 gives 4 cells, and a null list gives 0.
        /// </summary>
        public override int Count => banners == null ? 0 : Math.Min(banners.Count, BannerViewModel.Instance.AdsBannerCount);

        public override BannerDTO this[int position] => banners[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled ImageView is reused, and a new one is inflated only when none is passed
            // in.
            var imageView = convertView as ImageView ?? (ImageView)LayoutInflater.From(_context).Inflate(Resource.Layout.item_banner, parent, false);
            try
            {
                BannerDTO banner = this[position];
                Glide.With(_context)
                    .Load(ImageHelper.GetImageUrl(banner.ImageUrl))
                    .Apply(RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder))
                    .Into(imageView);
                // The Tag is rewritten on every bind. The click handler, attached once when the
                // view is inflated, reads it, so a recycled view opens the banner it now shows.
                imageView.Tag = position;
                if (convertView == null)
                {
                    imageView.Click += (sender, e) => openBanner((int)((View)sender).Tag);
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "BannerAdapter.GetView");
            }
            return imageView;
        }

        /// <summary>
        /// The link is resolved once, as SliderViewModel resolves a slide's, and opened as a slide.
        /// </summary>
        private async void openBanner(int position)
        {
            try
            {
                BannerDTO banner = this[position];
                // Null Holders marks a banner whose link has not been resolved yet. The result is
                // stored on the banner, so later taps skip the request.
                if (banner.Holders == null)
                {
                    var parser = new UrlParser(banner.TargetHref);
                    var holders = new List<AjaxFilterItemHolder>();
                    // The server is asked for the parameter list only when the URL has filter
                    // parameters. If the answer deserialises to null, the holder list stays empty.
                    if (parser.FilterParams.Count > 0)
                    {
                        var fParams = JsonHelper.Deserialize<AFParramsModel>(await StoreClient.Instance.GetParamsListAsync(parser.AjaxFilterParameters.Json));
                        if (fParams != null)
                        {
                            holders.AddRange(parser.GetAjaxFilterItemHolders(fParams));
                        }
                    }
                    // A banner counts as internal only when at least one holder was found;
                    // otherwise it is opened as an external link.
                    banner.IsInternal = holders.Count > 0;
                    banner.Holders = holders;
                }
                SliderAdapter.OpenSlide(_context, banner);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "BannerAdapter.openBanner");
            }
        }
    }
}
