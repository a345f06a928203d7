/*
 * Loads digital circulars, and the products for a chosen offer, from the shared StoreClient and
 * reports results through events instead of return values. Both loaders are async void, so callers
 * learn that a load finished only by subscribing to OnCircularSectionsUpdated or
 * OnCircularProductListUpdated. RemoveAllEvents detaches every subscriber. The shared Instance
 * holds the filter Parameters, the last OfferId and the SelectedItems list, which RemoveFrom trims
 * from a given position to its end.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Store;

#pragma warning disable CS0067

namespace QUARENEX.Mobiles.Models
{
    public class CircularViewModel : ViewModelBase
    {
        public CircularModel _circularModel;
        private AjaxFilterParameters _parameters;
        /// <summary>
        /// -1 until an offer's products are first requested;
        /// GetCircularProductListJSONWithPrevValues reuses whatever value is stored.
        /// </summary>
        public int OfferId = -1;

        private static CircularViewModel _instance;
        private SelectedCategoryList _selectedItems;

        public event EventHandler OnCircularSectionsUpdated;
        public event EventHandler<CatalogViewModel> OnCircularProductListUpdated;

        /// <summary>
        /// Walks each event's invocation list and unsubscribes every delegate, leaving both events
        /// with no handlers.
        /// </summary>
        public void RemoveAllEvents()
        {
            if (OnCircularSectionsUpdated != null)
            {
                foreach (var d in OnCircularSectionsUpdated.GetInvocationList())
                {
                    OnCircularSectionsUpdated -= (EventHandler)d;
                }
            }
            if (OnCircularProductListUpdated != null)
            {
                foreach (var d in OnCircularProductListUpdated.GetInvocationList())
                {
                    OnCircularProductListUpdated -= (EventHandler<CatalogViewModel>)d;
                }
            }
        }

        public CircularViewModel()
        {
            SelectedItems = new SelectedCategoryList();
            _parameters = new AjaxFilterParameters();
        }

        public static CircularViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CircularViewModel();
                }

                return _instance;
            }
        }

        public SelectedCategoryList SelectedItems
        {
            get => _selectedItems;
            set => _selectedItems = value;
        }

        /// <summary>
        /// Each read creates the list if it is missing and strips any null entries, so callers
        /// always get a non-null list with no nulls in it. Assigning null is ignored.
        /// </summary>
        public AjaxFilterParameters Parameters
        {
            get
            {
                if (_parameters == null)
                {
                    _parameters = new AjaxFilterParameters();
                }

                if (_parameters.Any(it => it == null))
                {
                    _parameters.RemoveAll((item) => item == null);
                }

                return _parameters;
            }
            set
            {
                if (value != null)
                {
                    SetProperty(ref _parameters, value);
                }
            }
        }

        /// <summary>
        /// Resets Parameters to two filters: a page item with Value1 1 and an offer item with
        /// Value1 offerId. It then requests the product list with a new pager. A null result raises
        /// nothing. Otherwise the products are wrapped in a CatalogViewModel and passed to
        /// OnCircularProductListUpdated with a null sender.
        /// </summary>
        public async void GetCircularProductListJSONAsync(int offerId)
        {
            OfferId = offerId;
            AjaxFilterParameterModel pageItem = new AjaxFilterParameterModel();
            AjaxFilterParameterModel offerItem = new AjaxFilterParameterModel();
            // Emptied first, so the two items appended are at indices 0 and 1, the ones that get
            // set.
            Parameters.Clear();
            Parameters.Add(pageItem);
            Parameters.Add(offerItem);
            Parameters[0].FilterType = 12;
            Parameters[0].Value1 = 1;
            Parameters[1].FilterType = 13;
            Parameters[1].Value1 = offerId;

            var result = await StoreClient.Instance.GetProductListAsync(new sPagingModel(), Parameters, null, false, false, false);
            if (result != null)
            {
                // Writes the first product's P to the console, or an empty line when there are no
                // products.
                System.Console.WriteLine(result.productsList?.FirstOrDefault()?.P);
                var product = new CatalogViewModel(result);
                OnCircularProductListUpdated?.Invoke(null, product);
            }
        }

        public void GetCircularProductListJSONWithPrevValues()
        {
            GetCircularProductListJSONAsync(OfferId);
        }

        /// <summary>
        /// Stores the circulars in the public _circularModel field. It raises
        /// OnCircularSectionsUpdated, with a null sender and null args, only when something came
        /// back.
        /// </summary>
        public async void LoadDigitalCirculars()
        {
            _circularModel = await StoreClient.Instance.GetCircularsAsync();
            if (_circularModel != null)
            {
                OnCircularSectionsUpdated?.Invoke(null, null);
            }
        }

        public void createSelectedCategoryItem(string text, string value)
        {
            var item = new SelectedCategoryItem { Text = text, Value = value };
            SelectedItems.Add(item);
        }

        /// <summary>
        /// Treats item.Value as a position and removes that entry and every later one; an empty
        /// Value clears the list. With five items and Value "2", indices 2 to 4 are removed and two
        /// items remain. A non-numeric or out-of-range Value is rethrown wrapped, with the original
        /// kept as the inner exception.
        /// </summary>
        public void RemoveFrom(SelectedCategoryItem item)
        {
            try
            {
                int startIndex;
                if (string.IsNullOrEmpty(item.Value))
                {
                    startIndex = 0;
                    _selectedItems.RemoveRange(startIndex, _selectedItems.Count - startIndex);
                }
                else
                {
                    startIndex = Convert.ToInt32(item.Value);
                    _selectedItems.RemoveRange(startIndex, _selectedItems.Count - startIndex);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CircularViewModel.RemoveFrom." + ex.Message, ex);
            }
        }
    }
}
