/*
 * Supplies a best-seller carousel through a lazily created singleton. Products for a named
 * location are fetched once from StoreClient, turned into ProductItemHolder entries and cached per
 * location, together with the carousel title. BestSellerProducts exposes a random pick of at most
 * ten from the full list. CountClicks drives the rotation: every fifth click reshuffles, and every
 * fifth shuffle reloads, which reuses the cache unless ClearCache or ForeceUpdate has emptied it.
 */
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace QUARENEX.Mobiles.Models
{
    public class BestSellerViewModel
    {
        private static BestSellerViewModel _instance;
        private ObservableCollection<ProductItemHolder> _bestSellerProducts;
        private ObservableCollection<ProductItemHolder> _allBestSellerProducts;
        private int shuffleCount;
        private int clickCount;
        private const int SHUFFLE_COUNT_FOR_RELOAD = 5;
        private const int CLICK_COUNT_FOR_SHUFFLE = 5;
        private const int SELLER_SHOW_COUNT = 10;

        public event EventHandler OnBestSellersListUpdated;

        public static BestSellerViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BestSellerViewModel();
                }
                return _instance;
            }
        }

        public ObservableCollection<ProductItemHolder> BestSellerProducts => _bestSellerProducts;

        public string BestSellerTitle { get; set; }

        /// <summary>
        /// Resets the location to its default and empties both caches, but leaves the products now
        /// shown in place until the next load.
        /// </summary>
        public void ClearCache()
        {
            bestSellerLocation = "ProductDetailsCarousel1";
            _fullCarouselProducts.Clear();
            _fullCarouselTitles.Clear();
            
        }

        public ObservableCollection<ProductItemHolder> GetBestSellers(string location)
        {
            // Reloads when nothing has been loaded yet or when a different non-empty location is
            // requested; a null or empty location keeps the current one.
            if (_bestSellerProducts == null || (!string.IsNullOrEmpty(location) && bestSellerLocation != location))
            {
                if (!string.IsNullOrEmpty(location))
                {
                    bestSellerLocation = location;
                }
                this.loadSellers();
            }

            return _bestSellerProducts;
        }

        /// <summary>
        /// Keeps the current location but drops every cached carousel, so the store is queried
        /// again; it then raises OnBestSellersListUpdated with null event data.
        /// </summary>
        public void ForeceUpdate()
        {
            _fullCarouselProducts.Clear();
            _fullCarouselTitles.Clear();

            this.loadSellers();
            OnBestSellersListUpdated?.Invoke(this, null);
        }

        private void loadSellers()
        {
            var task = Task.Run(async () => {
                await this.LoadSellersAsync();
            });
            task.Wait();
        }

        public async Task LoadSellersAsync()
        {
            try
            {
                // A cached, non-empty list for this location is reused without a network call; its
                // title is restored only if one was cached.
                if(_fullCarouselProducts.ContainsKey(bestSellerLocation) && _fullCarouselProducts[bestSellerLocation]!=null && _fullCarouselProducts[bestSellerLocation].Count > 0)
                {
                    _allBestSellerProducts = _fullCarouselProducts[bestSellerLocation];

                    if(_fullCarouselTitles.ContainsKey(bestSellerLocation))
                    {
                        BestSellerTitle = _fullCarouselTitles[bestSellerLocation];
                    }

                }
                else
                {
                    var res = await StoreClient.Instance.GetBestSellers(bestSellerLocation);
                    
                    if (res != null && res.Carousels != null && res.Carousels.Count > 0)
                    {

                        // Only the first carousel in the response is used; if there is none, the
                        // previous full list and title stay as they were.
                        Carousel bestSellerCarousel = res.Carousels[0];

                        BestSellerTitle = bestSellerCarousel.Title;
                        _fullCarouselTitles[bestSellerLocation] = bestSellerCarousel.Title;

                        if (!string.IsNullOrEmpty(bestSellerCarousel.Data))
                        {
                            List<sPM> result = JsonHelper.Deserialize<List<sPM>>(bestSellerCarousel.Data);

                            if (result != null)
                            {
                                _allBestSellerProducts = new ObservableCollection<ProductItemHolder>(result.Select(x => {

                                    // Image URLs are rewritten only when a CDN URL is set. A path
                                    // without "http" is joined to the CDN URL with Path.Combine.
                                    // An absolute URL that lacks the carousel's PictureURLTemplate
                                    // keeps only its file name, placed under the CDN URL.
                                    if (!string.IsNullOrEmpty(WorkContext.Instance.ImageCdnUrl))
                                    {
                                        if (!x.iU.Contains("http"))
                                        {
                                            x.iU = Path.Combine(WorkContext.Instance.ImageCdnUrl, x.iU);
                                        }

                                        else if (!x.iU.Contains(bestSellerCarousel.PictureURLTemplate))
                                        {
                                            x.iU = Path.Combine(WorkContext.Instance.ImageCdnUrl, Path.GetFileName(x.iU));
                                        }
                                    }

                                    var mappedItem = ExpressMapper.Mapper.Map<sPM, ProductListItemModel>(x);

                                    // Each product's parameter has type Product, Value1 set to the
                                    // product Id, and category 0.
                                    return new ProductItemHolder(new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Product, Value1 = x.Id, categoryId = 0 },
                                    new ProductViewModel(mappedItem));
                                }));

                                // Caches the same collection instance that shuffleSellers later
                                // reorders, so shuffling also changes the cached order.
                                _fullCarouselProducts[bestSellerLocation] = _allBestSellerProducts;
                            }
                        }
                    }
                }

                // Runs after either branch; if the fetch or mapping throws, the exception is
                // swallowed before this line, and the previous selection stays.
                this.selectRandomShowSellers();

            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Returns true on every fifth click, when the display changes: clicks 5, 10, 15 and 20
        /// shuffle and pick again, while click 25, the fifth shuffle, reloads instead.
        /// </summary>
        public bool CountClicks()
        {
            clickCount++;

            if (clickCount % 5 == 0)
            {

                shuffleCount++;

                if (shuffleCount % 5 == 0)
                {
                    this.loadSellers();
                }
                else
                {
                    this.shuffleSellers();
                    this.selectRandomShowSellers();
                }

                return true;
            }

            return false;
        }

        private void selectRandomShowSellers()
        {
            try
            {
                // A new collection replaces the old one each time, so anyone holding the previous
                // BestSellerProducts instance does not see the change.
                _bestSellerProducts = new ObservableCollection<ProductItemHolder>();

                if (_allBestSellerProducts != null)
                {
                    // With more than ten products, random indices are drawn until ten distinct
                    // entries are picked. Contains compares by reference, since the holder classes
                    // do not override Equals. Ten or fewer products are copied in their current
                    // order.
                    if (_allBestSellerProducts.Count > SELLER_SHOW_COUNT)
                    {
                        while (_bestSellerProducts.Count < SELLER_SHOW_COUNT)
                        {
                            var randomIndex = rng.Next(_allBestSellerProducts.Count);
                            var proItem = _allBestSellerProducts[randomIndex];

                            if (!_bestSellerProducts.Contains(proItem))
                            {
                                _bestSellerProducts.Add(proItem);
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in _allBestSellerProducts)
                        {
                            _bestSellerProducts.Add(item);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

        }

        private void shuffleSellers()
        {
            try
            {
                if (_allBestSellerProducts != null)
                {
                    int n = _allBestSellerProducts.Count;
                    // In-place Fisher–Yates shuffle: for a count of 3, index 2 swaps with a random
                    // index from 0 to 2, then index 1 swaps with 0 or 1.
                    while (n > 1)
                    {
                        n--;
                        int k = rng.Next(n + 1);
                        var value = _allBestSellerProducts[k];
                        _allBestSellerProducts[k] = _allBestSellerProducts[n];
                        _allBestSellerProducts[n] = value;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Current carousel location; it starts at the same default that ClearCache restores.
        /// </summary>
        string bestSellerLocation = "ProductDetailsCarousel1";
        /// <summary>
        /// Per-location caches of the full product list and of its title, both filled by
        /// LoadSellersAsync.
        /// </summary>
        Dictionary<string, ObservableCollection<ProductItemHolder>> _fullCarouselProducts = new Dictionary<string, ObservableCollection<ProductItemHolder>>();
        private Dictionary<string, string> _fullCarouselTitles = new Dictionary<string, string>();
        Random rng = new Random();
    }
}
