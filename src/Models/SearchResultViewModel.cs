/*
 * Shared search-autocomplete state. UpdateSearchResult asks StoreClient for matches to a term,
 * fixes up each product's image path, and maps each product into a ProductItemHolder. It then
 * copies the count and see-all fields and raises OnSearchResultUpdated with itself, so subscribers
 * read the results from this instance.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Models
{
    public class SearchResultViewModel :ViewModelBase
    {
        private static SearchResultViewModel _instance;
        private ObservableCollection<ProductItemHolder> _products;
        private readonly StoreClient _storeClient;
        /// <summary>
        /// Raised once for each non-null search response, after Products and the count and see-all
        /// fields are set.
        /// </summary>
        public event SearchResultUpdateHandler OnSearchResultUpdated;

        public static SearchResultViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SearchResultViewModel();
                return _instance;
            }
        }

        public ObservableCollection<ProductItemHolder> Products
        {
            get { return _products; }
            set { SetProperty(ref _products, value); }
        }

		/// <summary>
		/// Computed from the current list on each read, so it reflects the last completed search.
		/// </summary>
		public bool HasProducts
		{
            get { return _products != null && _products.Any(); }
		}

        public int ProductsCount { get; set; }
        public string SeeAllText { get; set; }
        public string SeeAllQuery { get; set; }
        public bool IsBusy { get; set; }

        public SearchResultViewModel()
        {
            _storeClient = StoreClient.Instance;
            _products = new ObservableCollection<ProductItemHolder>();
        }

        /// <summary>
        /// IsBusy goes true before the request and false after it, but it does not stop overlapping
        /// calls; two searches both run, and the one that finishes last sets the results.
        /// </summary>
        public async void UpdateSearchResult(string term)
        {
            if (!IsBusy)
            {
                IsBusy = true;
            }

            var result = await _storeClient.SearchTermAutoCompleteAsync(term);
            IsBusy = false;
            if (result != null)
            {

                if (result.productsList != null)
                {
                    // Assigned to the field, not through the Products setter, so SetProperty is
                    // never called here; listeners learn of the change from OnSearchResultUpdated.
                    _products = new ObservableCollection<ProductItemHolder>(
                        result.productsList.Select<sPM, ProductItemHolder>(x =>
                        {
                            // Paths without "http" (checked in lower case) are joined to TImgUrl
                            // with Path.Combine when TImgUrl is set.
                            if (!string.IsNullOrEmpty(result.TImgUrl) && !x.iU.ToLower().Contains("http"))
                            {
                                x.iU = Path.Combine(result.TImgUrl, x.iU);
                            }
                            // A path ending in "thumbs/" has no file name; every "thumbs/" in it
                            // becomes "noDefaultImage.gif", so "img/thumbs/" turns into
                            // "img/noDefaultImage.gif".
                            if (x.iU.EndsWith("thumbs/"))
                            {
                                x.iU = x.iU.Replace("thumbs/", "noDefaultImage.gif");
                            }

                            ProductListItemModel product = ExpressMapper.Mapper.Map<sPM, ProductListItemModel>(x);
                            // Each holder carries a Product filter parameter whose Value1 is the
                            // product's Id.
                            return new ProductItemHolder(new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Product, Value1 = x.Id, categoryId = 0 }, new ProductViewModel(product));

                        })
                    );
                }
                else
                {
                    _products = new ObservableCollection<ProductItemHolder>();
                }

               
                // Reached only for a non-null response; a null response leaves the previous
                // products and fields in place and raises no event.
                this.ProductsCount = result.productsCount;
                this.SeeAllText = result.SeeAllText;
                this.SeeAllQuery = result.SeeAllQuery;
                OnSearchResultUpdated(this);
            }
        }



        public delegate void SearchResultUpdateHandler(SearchResultViewModel searchResult);
    }
}
