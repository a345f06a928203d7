/*
 * Keeps one shared banner model behind a lazily created singleton and fetches it from StoreClient.
 * The first GetBannersModel call blocks while the banners load. Later refreshes come from
 * UpdateBanners on every fifth call, which passes the new model to OnBannersListUpdated. Once a
 * successful response has had no image banners, further fetches are skipped.
 */
using System;
using System.Collections. Generic;
using System.Threading.Tasks;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Models
{
    public class BannerViewModel
    {
        public EventHandler<BannersModelDTO> OnBannersListUpdated;

        const int BANNERS_COUNT = 15;
        const int DEFAULT_ADS_BANNER_COUNT = 3;
        private static BannerViewModel _instance;

        private int clickCount;

        private bool InitialLoad { get; set; }

        /// <summary>
        /// Caps the ad banner count at three: 7 image banners give 3, 2 give 2, and a missing model
        /// or list gives 0.
        /// </summary>
        public int AdsBannerCount
        {
            get
            {
                if (model != null && model.imageBanners != null)
                {
                    if (model.imageBanners.Count > DEFAULT_ADS_BANNER_COUNT)
                    {
                        return DEFAULT_ADS_BANNER_COUNT;
                    }
                    return model.imageBanners.Count;
                }

                return 0;
            }
        }

        private bool UseBannersLogic
		{
			get
			{
				// False only after the initial load, when the model reports success but holds no
				// image banners; PreloadBannersListAsync then returns without fetching.
				if (InitialLoad && model!=null && model.Success && (model.imageBanners == null || model.imageBanners.Count == 0))
				{
					return false;
				}

				return true;
			}
		}

		private QUARENEX.Mobiles.Models.DTO.BannersModelDTO model { get; set; }

		private BannerViewModel() { }

        public static BannerViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BannerViewModel();
                }
                return _instance;
            }
        }

		public QUARENEX.Mobiles.Models.DTO.BannersModelDTO GetBannersModel(string bannerGroup)
		{
			if (model==null)
			{
				model = new QUARENEX.Mobiles.Models.DTO.BannersModelDTO();
				this.PreloadBannersList(bannerGroup);
				// Set after the preload, so the first fetch runs before this flag can make
				// UseBannersLogic return false.
				InitialLoad = true;
			}

			return model;
		}

		private void PreloadBannersList(string bannerGroup)
        {
			// Runs the async fetch on the thread pool and waits for it, so the caller blocks until
			// banners arrive; a failure comes out of Wait as an AggregateException.
			var task = Task.Run(async () => {
				await this.PreloadBannersListAsync(bannerGroup);
			});
			task.Wait();
		}
        
        public async Task PreloadBannersListAsync(string bannerGroup)
		{
			if (!UseBannersLogic)
			{
				return;
			}

			model = await StoreClient.Instance.GetBannersAsync(BANNERS_COUNT, bannerGroup);
		}

		public void PreloadBannersListBackground(string bannerGroup)
        {
			Task.Run(() => { this.PreloadBannersList(bannerGroup);});
		}

        public async void UpdateBanners(string bannerGroup)
		{
			clickCount++;
			// Only every fifth call reloads, for example calls 5, 10 and 15; the event then fires
			// with whatever model is current after the await.
			if (clickCount % 5 == 0)
			{
				await this.PreloadBannersListAsync(bannerGroup);

				OnBannersListUpdated?.Invoke(this, model);
			}
		}
	}
}
