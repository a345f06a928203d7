/*
 * Holds one shared deli catalog state. It loads the list of deli menus and one menu's sections
 * from StoreClient into fields, then raises an event so screens can refresh. The loading methods
 * are async void, so callers learn of results only through OnDeliCatalogUpdated and
 * OnDeliSectionsUpdated, not by awaiting. The product lookup methods read _DeliMenuViewModel, so
 * GetDeliMenuJSONAsync must have finished first. SelectedItems is an ordered list of chosen
 * category entries that RemoveFrom cuts back by position.
 */
using Android.Graphics;

using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Store;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QUARENEX.Mobiles.Models
{
    public class DeliCatalogViewModel
    {
        #region Fields
        /// <summary>
        /// Backing field for Instance, created on the first read and reused after that.
        /// </summary>
        private static DeliCatalogViewModel _instance;

        public event EventHandler OnDeliCatalogUpdated;
        public event EventHandler OnDeliSectionsUpdated;

        public List<DeliMenu> DeliMenuList;
        public DeliMenuViewModel _DeliMenuViewModel;
        private SelectedCategoryList _selectedItems;
        public IList<DeLiNavigationMenuCategoryItemHolder> Items { get; set; }
        /// <summary>
        /// Unsubscribes every handler from both events. GetInvocationList returns an array copy, so
        /// removing handlers inside the loop does not disturb the iteration.
        /// </summary>
        public void RemoveAllEvents()
        {
            if (OnDeliCatalogUpdated != null)
                foreach (var d in OnDeliCatalogUpdated.GetInvocationList())
                {
                    OnDeliCatalogUpdated -= (EventHandler)d;
                }
            if (OnDeliSectionsUpdated != null)
                foreach (var d in OnDeliSectionsUpdated.GetInvocationList())
                {
                    OnDeliSectionsUpdated -= (EventHandler)d;
                }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Stays -1 until GetDeliMenuJSONAsync records a menu id, so a reload before any load
        /// requests menu -1.
        /// </summary>
        public int MenuId = -1;
        public DeliCatalogViewModel()
        {
            SelectedItems = new SelectedCategoryList();
            Items = new List<DeLiNavigationMenuCategoryItemHolder>();
        }

        #endregion

        #region Properties

        public static DeliCatalogViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeliCatalogViewModel();
                }
                return _instance;
            }
        }

        public SelectedCategoryList SelectedItems
        {
            get
            {
                return _selectedItems;
            }
            set { _selectedItems = value; }
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Builds one navigation holder per menu, with Type DeliMenu, Value1 as the menu id and
        /// category 0, and marks each one unselected. The event is raised only after Items is
        /// replaced.
        /// </summary>
        public async void GetDeliMenuList()
        {

            this.DeliMenuList = await StoreClient.Instance.GetDeliMenuListAsync();
            if (this.DeliMenuList != null)
            {

                this.Items = new List<DeLiNavigationMenuCategoryItemHolder>(this.DeliMenuList.Select(x => new DeLiNavigationMenuCategoryItemHolder(new AjaxFilterParameterModel()
                {
                    Type = AjaxFilterParameterType.DeliMenu,
                    Value1 = x.Id,
                    categoryId = 0
                },
                       new NavigationItemModel()
                       {
                           Title = x.Name,
                           Type = AjaxFilterParameterType.DeliMenu.ToString(),
                           Id = x.Id.ToString(),
                           PictureUrl = x.PictureUrl,
                           IsSelected = false
                       })));
                // Handlers get a null sender and null args, so they must read Items from this
                // instance.
                this.OnDeliCatalogUpdated?.Invoke(null, null);
            }
            else
            {
                // A null result clears Items and raises no event.
                this.Items = new List<DeLiNavigationMenuCategoryItemHolder>();
            }
        }


        public async void GetDeliMenuJSONAsync(int menuId)
        {
            // MenuId is stored before the await, so it holds the requested id even if the fetch
            // returns null.
            MenuId = menuId;
            this._DeliMenuViewModel = await StoreClient.Instance.GetDeliMenuJSONAsync(menuId);
            if (this._DeliMenuViewModel != null)
            {
                // A null result leaves _DeliMenuViewModel null and raises no event.
                OnDeliSectionsUpdated?.Invoke(null, null);
            }
        }

        /// <summary>
        /// Fetches the last requested menu again, and results arrive through OnDeliSectionsUpdated.
        /// </summary>
        public void GetDeliMenuJSONWithPreValues()
        {
            GetDeliMenuJSONAsync(MenuId);
        }

        public ProductItemHolder GetProductItemHolder(int section, int position)
        {
            sPM sectionProduct = _DeliMenuViewModel.Sections[section].productsList[position];
            // An image path ending in "thumbs/" has no file name, so every "thumbs/" in it is
            // replaced. For example, "img/thumbs/" becomes "img/noDefaultImage.gif". The source
            // product is changed in place, so later reads see the new path.
            if (sectionProduct.iU.EndsWith(@"thumbs/") == true)
                sectionProduct.iU = sectionProduct.iU.Replace(@"thumbs/", "noDefaultImage.gif");

            ProductListItemModel pp = ExpressMapper.Mapper.Map<sPM, ProductListItemModel>(sectionProduct);
            ProductItemHolder ph = new ProductItemHolder(new AjaxFilterParameterModel()
            {
                Type = AjaxFilterParameterType.Product,
                Value1 = sectionProduct.Id,
                categoryId = 0
            },
                       new ProductViewModel(pp));
            return ph;
        }
        /// <summary>
        /// Builds holders for every product of the section at this index, applying the same
        /// image-path rewrite to each one.
        /// </summary>
        public ObservableCollection<ProductItemHolder> GetProductItemHolders(int position)
        {
            List<sPM> lstOfProducts = _DeliMenuViewModel.Sections[position].productsList;
            return new ObservableCollection<ProductItemHolder>(lstOfProducts.Select(x =>
            {
                if (x.iU.EndsWith(@"thumbs/") == true)
                    x.iU = x.iU.Replace(@"thumbs/", "noDefaultImage.gif");

                ProductListItemModel pp = ExpressMapper.Mapper.Map<sPM, ProductListItemModel>(x);
                return new ProductItemHolder(new AjaxFilterParameterModel()
                {
                    Type = AjaxFilterParameterType.Product,
                    Value1 = x.Id,
                    categoryId = 0
                },
                       new ProductViewModel(pp));
            }));
        }


        /// <summary>
        /// Finds the first section that contains a product whose Id equals nMenuId, and returns
        /// holders for all products in that section. Unlike the two methods above, it leaves image
        /// paths unchanged.
        /// </summary>
        public ObservableCollection<ProductItemHolder> GetProductItemHolderList(int nMenuId)
        {
            ProductListItemModel pp = null;
            ObservableCollection<ProductItemHolder> lstOfProducts = new ObservableCollection<ProductItemHolder>();
            foreach (DeliMenuSectionModel section in _DeliMenuViewModel.Sections)
            {
                if (section.productsList.Exists(x => x.Id == nMenuId))
                {
                    foreach (sPM s in section.productsList)
                    {
                        pp = ExpressMapper.Mapper.Map<sPM, ProductListItemModel>(s);
                        lstOfProducts.Add(new ProductItemHolder(new AjaxFilterParameterModel()
                        {
                            Type = AjaxFilterParameterType.Product,
                            Value1 = pp.Id,
                            categoryId = 0
                        },
                               new ProductViewModel(pp)));
                    }
                    break;
                }
            }
            // Returns null, not an empty collection, when no section holds the id.
            if (lstOfProducts.Count == 0)
                return null;

            return lstOfProducts;
        }
        /// <summary>
        /// Returns the product's index within the first section that contains it, or -1 if none
        /// does. For example, with section ids [5, 9, 12] and nMenuId 9, it returns 1.
        /// </summary>
        public int GetElementPos(int nMenuId)
        {
            List<sPM> lstOfModifiers;
            int nPos = -1;
            foreach (DeliMenuSectionModel section in _DeliMenuViewModel.Sections)
            {
                if (section.productsList.Exists(x => x.Id == nMenuId))
                {
                    lstOfModifiers = section.productsList;
                    nPos = lstOfModifiers.IndexOf(lstOfModifiers.Find(x => x.Id == nMenuId));
                    break;
                }
            }
            return nPos;
        }

        /// <summary>
        /// RemoveFrom later parses Value as a list position.
        /// </summary>
        public void createSelectedCategoryItem(string text, string value)
        {
            SelectedCategoryItem selectedCategoryItem = new SelectedCategoryItem()
            {
                Text = text,
                Value = value,
            };
            this.SelectedItems.Add(selectedCategoryItem);
        }

        /// <summary>
        /// Calls RemoveRange from startIndex with a count of Count minus startIndex, which keeps
        /// only the entries before that position. For example, with 5 entries and Value "2", it
        /// removes 3 and keeps 2. A null or empty Value clears the list.
        /// </summary>
        public void RemoveFrom(SelectedCategoryItem item)
        {
            try
            {
                int startIndex;
                if (string.IsNullOrEmpty(item.Value))
                {
                    startIndex = 0;
                    this._selectedItems.RemoveRange(startIndex, _selectedItems.Count - startIndex);
                }
                else
                {
                    startIndex = Convert.ToInt32(item.Value);
                    this._selectedItems.RemoveRange(startIndex, _selectedItems.Count - startIndex);
                }
            }
            catch (Exception ex)
            {
                // A non-numeric or out-of-range Value, or a null item, ends up here with the
                // original exception kept as the inner one.
                throw new Exception("ProductCatalogViewModel.RemoveFrom." + ex.Message, ex);
            }
        }
        #endregion
    }
}
