/*
 * Shared home-slider state. GetSliders loads banners for the banner group "mobileHomeSlider" and
 * caches them per store id, reloading when WorkContext switches store. Each load makes image URLs
 * absolute and turns each banner's TargetHref into filter holders, using the server for links that
 * are not deli-menu links. It also sets the height-to-width Ratio from the banner group.
 */
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Services.UrlParser;

namespace QUARENEX.Mobiles.Models
{
    public class SliderViewModel
    {
        private static SliderViewModel _instance;
        private IList<BannerDTO> _sliders;
        /// <summary>
        /// Reset to false on every reload; its caller uses it to redo the slider height once for
        /// each new load.
        /// </summary>
        public bool IsSliderHeightAlreadyReset = false;
        /// <summary>
        /// Height divided by width from the banner group; for example 300 / 1200 gives 0.25. It
        /// keeps its old value when the group is missing or either size is not positive.
        /// </summary>
        public float Ratio;
        /// <summary>
        /// Store id whose banners are currently cached.
        /// </summary>
        int storeId;

        public static SliderViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SliderViewModel();
                return _instance;
            }
        }

        public IList<BannerDTO> Sliders
        {
            get { return _sliders; }
        }

        public IList<BannerDTO> GetSliders()
        {    
            // Reloads when nothing has loaded yet or the store changed since the last load.
            if (_sliders == null || storeId != WorkContext.Instance.StoreId)
            {
                IsSliderHeightAlreadyReset = false;
                storeId = WorkContext.Instance.StoreId;
                loadSliders();
            }
            return _sliders;
        }

        private void loadSliders()
        {
            // Blocks the calling thread until LoadSlidersAsync finishes.
            Task task = Task.Run(async () => { await LoadSlidersAsync(); });
            task.Wait();
        }

        public async Task LoadSlidersAsync()
        {
            string bannerGropName = "mobileHomeSlider";
            // Replaced with an empty list before the request. A null or empty response therefore
            // leaves an empty list, not null, and GetSliders will not try again until the store
            // changes.
            _sliders = new List<BannerDTO>();

            var result = await StoreClient.Instance.GetSlidersAsync(bannerGropName);

            if (result != null && result.model != null && result.model.imageBanners != null && result.model.imageBanners.Count > 0)
            {
                // Only the first banner with IsFrozen true is shown, on its own. Otherwise the
                // response's own list object is used.
                var frozenBanner = result.model.imageBanners.FirstOrDefault(banner => banner.IsFrozen.HasValue && banner.IsFrozen == true);
                if (frozenBanner != null)
                {
                    _sliders.Add(frozenBanner);
                }
                else
                {
                    _sliders = result.model.imageBanners;
                }

                for (int i = 0; i < _sliders.Count; i++)
                {
                    // Relative image paths are joined to ApiUrl.BaseUrl.
                    if (!_sliders[i].ImageUrl.Contains("http"))
                        _sliders[i].ImageUrl = Path.Combine(ApiUrl.BaseUrl, _sliders[i].ImageUrl);

                    // An exception here affects only the current banner; its Holders may stay
                    // empty or partial and the loop moves on.
                    try
                    {
                        _sliders[i].Holders = new List<AjaxFilterItemHolder>();
                        UrlParser parser = new UrlParser(_sliders[i].TargetHref);
                        // A TargetHref that parses into filter parameters counts as an internal
                        // link; otherwise the banner is marked external.
                        if (parser.FilterParams != null && parser.FilterParams.Count > 0)
                        {
                            _sliders[i].IsInternal = true;

                            // Deli-menu links build one holder per parsed parameter locally. Other
                            // links send the parameters' JSON to the server and build holders from
                            // the returned parameter list.
                            var deliMenu = parser.FilterParams.FirstOrDefault(param => param.Type == EAFParameterType.DeliMenu);
                            if (deliMenu != null)
                            {
                                foreach (var filter in parser.FilterParams)
                                {
                                    _sliders[i].Holders.Add(new AjaxFilterItemHolder(new AjaxFilterParameterModel { FilterType = filter.FilterType, Value1 = filter.Value1, categoryId=filter.categoryId}, null));
                                }
                            }
                            else
                            {
                            var jsonFilters = await StoreClient.Instance.GetParamsListAsync(parser.AjaxFilterParameters.Json);
                            if (jsonFilters != null)
                            {

                                AFParramsModel fParams = JsonHelper.Deserialize<AFParramsModel>(jsonFilters);
                                if (fParams != null)
                                {
                                    _sliders[i].Holders.AddRange(parser.GetAjaxFilterItemHolders(fParams));
                                }
                            }
                        }

                        }
                        else
                        {
                            _sliders[i].IsInternal = false;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            if (result != null && result.model != null && result.model.bannerGroup != null)
            {
                var w = result.model.bannerGroup.BannerWith;
                var h = result.model.bannerGroup.BannerHeight;

                if (w > 0 && h > 0)
                {
                    // Set only when both sizes are positive, which avoids dividing by zero.
                    Ratio = h / w;
                }
            }
        }
    }
}
