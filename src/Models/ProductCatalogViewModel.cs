/*
 * Holds the catalog's navigation state as two ordered lists: Parameters, the filter parameters
 * sent to the store client, and _selectedItems, the breadcrumb entries built from the same
 * choices. The add, remove and go-back methods edit both lists and then call
 * SetSelectedCategoryForMenu, and most of them then call UpdateData. UpdateData starts a category
 * tree refresh and UpdateCatalogList without awaiting either. When the product list arrives,
 * UpdateCatalogUI may request the navigation menu and the brand and specification filters, and
 * each response raises its own event. Several mutators first copy both lists into _tempParameters
 * and _tempSelectedItems, which ReturnParamsFromTemp can put back, and
 * RecipeProductCatalogViewModel.Instance is consulted whenever the path holds recipe parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExpressMapper;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Models
{
    public class ProductCatalogViewModel : ViewModelBase
    {
        /// <summary>
        /// Age in minutes after which checkCategoryTreePullNeeded asks for a fresh tree, but only
        /// while the last parameter is a Category.
        /// </summary>
        private readonly int CATEGORY_TREE_CACHE_MINUTE_LIMIT = 60;
        /// <summary>
        /// Store id recorded by CheckStoreParameter when it appends a Store parameter. It starts at
        /// -1 so the first check can only take its early return if the store id is also -1.
        /// </summary>
        private int _parameterSelectedStoreId = -1;
        /// <summary>
        /// Copied from UpdateData's argument, passed to GetProductListAsync, and set back to false
        /// as soon as that request returns.
        /// </summary>
        public bool IsKeepParams = false;
        public bool IsFromDeliveryDate = false;
        /// <summary>
        /// Backing field for the lazily created shared instance. The public constructor can still
        /// make separate instances, each with its own lists.
        /// </summary>
        private static ProductCatalogViewModel _instance;
        public static ProductCatalogViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProductCatalogViewModel();
                }
                return _instance;
            }
        }

        private readonly StoreClient _storeClient;
        /// <summary>
        /// Backing list of filter parameters. Read it through Parameters, whose getter creates it
        /// on demand and drops null entries.
        /// </summary>
        private AjaxFilterParameters _parameters;
        /// <summary>
        /// Copies of both lists taken before an edit so that ReturnParamsFromTemp can restore them.
        /// They are overwritten by each later snapshot and are never cleared.
        /// </summary>
        private AjaxFilterParameterModel[] _tempParameters;
        private SelectedCategoryItem[] _tempSelectedItems;
        /// <summary>
        /// Built by getCatalogFromCachedTree from the cached category tree. UpdateNavigationMenu
        /// uses both lists to build the menu locally instead of requesting it.
        /// </summary>
        private List<AFCategoryModel> _leftMenuCategoryModel;
        private List<AFCategoryModel> _leftMenuBreadCrumpsCategoryModel;

        public List<AFCategoryModel> LeftMenuCategoryModel
        {
            // Never returns null. A null set through the setter is replaced by an empty list on
            // the next read.
            get
            {
                if (_leftMenuCategoryModel == null)
                {
                    _leftMenuCategoryModel = new List<AFCategoryModel>();
                }

                return _leftMenuCategoryModel;
            }
            set
            {
                _leftMenuCategoryModel = value;
            }
        }


        public List<AFCategoryModel> LeftMenuBreadCrumpsCategoryModel
        {
            // Same lazy rule as LeftMenuCategoryModel: a null value becomes an empty list when
            // read.
            get
            {
                if (_leftMenuBreadCrumpsCategoryModel == null)
                {
                    _leftMenuBreadCrumpsCategoryModel = new List<AFCategoryModel>();
                }

                return _leftMenuBreadCrumpsCategoryModel;
            }
            set
            {
                _leftMenuBreadCrumpsCategoryModel = value;
            }
        }

        public int CartProductId { get; set; }

        public AjaxFilterParameters Parameters
        {
            // Every read strips null entries. Index-based checks such as Parameters[1].Type
            // therefore never meet a null item.
            get
            {
                if (_parameters == null)
                {
                    _parameters = new AjaxFilterParameters();
                }
                if (_parameters.Any(it => it == null))
                {
                    _parameters.RemoveAll(item => item == null);
                }
                return _parameters;
            }
            set
            {
                // A null assignment is ignored, so the previous collection stays in place.
                if (value != null)
                {
                    SetProperty(ref _parameters, value);
                }
            }
        }

        private string _searchQuery;
        /// <summary>
        /// isSearch treats any non-null value as an active search. AddParameters stores an empty
        /// query as null, but SearchWithQuery stores its argument unchanged.
        /// </summary>
        public string SearchQuery
        {
            get
            {
                return _searchQuery;
            }
            set
            {
                _searchQuery = value;
            }
        }
        /// <summary>
        /// Sent with the product list request; SearchWithQuery sets it.
        /// </summary>
        public bool IsScan { get; set; }

        public bool IsSeeAll { get; set; } = false;

        public bool IsCatalogSearch { get; set; }

        public bool IsPassover { get; set; }

        public bool IsFromConfirmOrder { get; set; }

        public bool IsFromSlider { get; set; }

        public bool IsFromIngredientSearch { get; set; }

        public int? ProductDetailCurrentPosition { get; set; }

        public bool IsContinueWithoutTimeslot { get; set; }

        private SelectedCategoryList _selectedItems;
        /// <summary>
        /// Breadcrumbs shown for the path. They usually follow Parameters index for index, but a
        /// holder with no Item adds a parameter with no breadcrumb, and the search breadcrumb has
        /// no parameter, so the two lists can differ in length.
        /// </summary>
        public SelectedCategoryList SelectedItems
        {
            get
            {
                return _selectedItems;
            }
            set
            {
                SetProperty(ref _selectedItems, value);
            }
        }

        private CatalogViewModel _catalog;
        public CatalogViewModel Catalog
        {
            get
            {
                return _catalog;
            }
            set
            {
                SetProperty(ref _catalog, value);
            }
        }

        private FilterMenuViewModel _ajaxFilterMenu;
        public FilterMenuViewModel AjaxFilterMenu
        {
            get
            {
                return _ajaxFilterMenu;
            }
            set
            {
                SetProperty(ref _ajaxFilterMenu, value);
            }
        }

        private BrandFilterViewModel _brandFilter;
        public BrandFilterViewModel BrandFilter
        {
            get { return _brandFilter; }
            set
            {
                SetProperty(ref _brandFilter, value);
            }
        }

        private PriceRangeFilterViewModel _priceRangeFilter;
        public PriceRangeFilterViewModel PriceRangeFilter
        {
            get { return _priceRangeFilter; }
            set
            {
                SetProperty(ref _priceRangeFilter, value);
            }
        }



        private SpecialAttributeFilterViewModel _specialAttributeFilter;
        public SpecialAttributeFilterViewModel SpecialAttributeFilter
        {
            get { return _specialAttributeFilter; }
            set
            {
                SetProperty(ref _specialAttributeFilter, value);
            }
        }

        /// <summary>
        /// True whenever a query is stored, unlike the public IsSearch, which also needs the first
        /// breadcrumb to carry the query text.
        /// </summary>
        private bool isSearch
        {
            get
            {
                return SearchQuery != null;
            }
        }
        /// <summary>
        /// Checks index 1 because GetSpecials and GetFavorites build [Store, Filter] after
        /// ClearSpecialsAndFavoritesParams, so the Filter lands second. For example, [Store 5,
        /// Filter 2] gives true.
        /// </summary>
        public bool IsSpecialsOrFavorites
        {
            get
            {
                return Parameters != null && Parameters.Count > 1 && Parameters[1].Type == AjaxFilterParameterType.Filter;
            }
        }
        public bool IsRecipes
        {
            get
            {
                // A recipe path is recognised only by its first parameter's type.
                return Parameters != null && Parameters.Count > 0 && Parameters[0].Type == AjaxFilterParameterType.RecipeCatalog;
            }
        }
        public bool IsRecipe
        {
            get
            {
                return Parameters != null && Parameters.Count > 0 && Parameters[0].Type == AjaxFilterParameterType.Recipe;
            }
        }

        public bool IsFilter
        {
            get
            {
                // Looks only at the last parameter. For example, [Store, Cat 4, Brand 7] is a
                // filter path, while [Store, Brand 7, Cat 4] is not.
                return Parameters != null && Parameters.Count > 0 && (Parameters.Last().Type == AjaxFilterParameterType.Brand || Parameters.Last().Type == AjaxFilterParameterType.SpecificationAttribute || Parameters.Last().Type == AjaxFilterParameterType.Filter);
            }
        }

        public bool IsFavorites
        {
            get
            {
                // Value1 2 is the value GetFavorites writes, and 1 is the value GetSpecials
                // writes.
                return Parameters != null && Parameters.Count > 1 && Parameters[1].Type == AjaxFilterParameterType.Filter && Parameters[1].Value1 == 2;

            }
        }

        public bool IsSpecials
        {
            get
            {
                return Parameters != null && Parameters.Count > 1 && Parameters[1].Type == AjaxFilterParameterType.Filter && Parameters[1].Value1 == 1;
            }
        }

        /// <summary>
        /// Every event is raised with a null sender. The menu and filter events fire inside
        /// ContinueWith continuations, so their handlers may run off the calling thread.
        /// </summary>
        public event EventHandler<CatalogViewModel> OnCatalogUpdated;

        public event EventHandler<FilterMenuViewModel> OnFilterMenuUpdated;

        /// <summary>
        /// Carries the number of brands loaded, or 0 when the brand request returned null.
        /// </summary>
        public event EventHandler<int> OnBrandFilterUpdated;

        public event EventHandler<int> OnPriceRangeFilterUpdated;


        public event EventHandler<int> OnSpecialAttributeFilterUpdated;

        public ProductCatalogViewModel() : base()
        {
            // Assigns the backing fields directly, so no property setter runs during construction.
            _storeClient = StoreClient.Instance;
            _selectedItems = new SelectedCategoryList();
            _parameters = new AjaxFilterParameters();
            _ajaxFilterMenu = new FilterMenuViewModel();
            _catalog = new CatalogViewModel();
        }

        /// <summary>
        /// Takes a snapshot, picks the first rule that matches the new parameter against the
        /// current last one, appends the parameter unless a filter was toggled off, then refreshes.
        /// Any exception restores the snapshot instead of refreshing.
        /// </summary>
        public void AddParameter(AjaxFilterItemHolder holder)
        {
            try
            {
                _tempParameters = Parameters.ToArray();
                _tempSelectedItems = _selectedItems.ToArray();
                var param = holder.Parameter;
                var lastParam = Parameters.LastOrDefault();
                var lastItem = _selectedItems.LastOrDefault();
                // The deepest Category in the path, which may sit before later Brand or Filter
                // parameters. The first branch truncates from this category, so those later
                // parameters go as well.
                var lastCategoryParam = Parameters.LastOrDefault(x => x.Type == AjaxFilterParameterType.Category);
                bool canAddParameter = true;
                if (lastParam != null)
                {
                    // A new category with the same parent as the deepest one replaces it as a
                    // sibling. Example: [Store, Cat 4 (parent 0), Cat 9 (parent 4)] plus Cat 12
                    // (parent 4) truncates to [Store, Cat 4], then Cat 12 is appended.
                    if (lastCategoryParam != null && lastCategoryParam.categoryId == param.categoryId && param.Type == AjaxFilterParameterType.Category)
                    {
                        int lastCategoryIndex = Parameters.IndexOf(lastCategoryParam);
                        Parameters.RemoveRange(lastCategoryIndex, Parameters.Count - lastCategoryIndex);
                        // int.Parse throws on a non-numeric Value, and FindLastIndex gives -1 when
                        // nothing matches. Either exception lands in the catch below, which puts
                        // back the snapshot of both lists; UpdateData is not called.
                        int lastSelectedCategoryIndex = _selectedItems.FindLastIndex(x => int.Parse(x.Value) == lastCategoryParam.Value1);
                        _selectedItems.RemoveRange(lastSelectedCategoryIndex, _selectedItems.Count - lastSelectedCategoryIndex);
                    }
                    else if (lastParam.Type == AjaxFilterParameterType.Product && param.Type == AjaxFilterParameterType.Product)
                    {
                        Parameters.Remove(lastParam);
                        _selectedItems.Remove(lastItem);
                    }
                    else if (lastParam.Type == AjaxFilterParameterType.Filter && Catalog.Categories.Count == 0 && Catalog.Products.Count == 0)
                    {
                        Parameters.Remove(lastParam);
                        _selectedItems.Remove(lastItem);
                    }
                    else if (lastParam.Type == AjaxFilterParameterType.Product && param.Type == AjaxFilterParameterType.Category)
                    {
                        Parameters.RemoveRange(Parameters.Count - 2, 2);
                        _selectedItems.RemoveRange(_selectedItems.Count - 2, 2);
                    }
                    else if (lastParam.Type == AjaxFilterParameterType.Ingredient && param.Type == AjaxFilterParameterType.Category)
                    {
                        Parameters.Remove(lastParam);
                        _selectedItems.Remove(lastItem);
                        param.Type = AjaxFilterParameterType.Ingredient;
                    }
                    else if (lastParam.Type == AjaxFilterParameterType.Ingredient && param.Type == AjaxFilterParameterType.Ingredient)
                    {
                        Parameters.Remove(lastParam);
                        _selectedItems.Remove(lastItem);
                    }
                    else if (param.Type == AjaxFilterParameterType.SpecificationAttribute)
                    {
                        // Only one SpecificationAttribute is kept, and choosing the same value
                        // again toggles it off. Example: with Spec 7 present, Spec 7 leaves none,
                        // and Spec 8 replaces 7 with 8. The Brand and PriceRange branches below
                        // follow the same rule.
                        var addedParameter = Parameters.FirstOrDefault(x => x.Type == AjaxFilterParameterType.SpecificationAttribute);
                        if (addedParameter != null)
                        {
                            Parameters.Remove(addedParameter);
                            // The breadcrumb is matched by numeric Value alone. A null or
                            // non-numeric Value met before the match makes int.Parse throw, which
                            // sends control to the catch.
                            var selectedItem = _selectedItems.FirstOrDefault(x => int.Parse(x.Value) == addedParameter.Value1);
                            if (selectedItem != null)
                                _selectedItems.Remove(selectedItem);

                            if (addedParameter.Value1 == param.Value1)
                                canAddParameter = false;
                        }
                    }
                    else if (param.Type == AjaxFilterParameterType.Brand)
                    {
                        var addedParameter = Parameters.FirstOrDefault(x => x.Type == AjaxFilterParameterType.Brand);
                        if (addedParameter != null)
                        {
                            Parameters.Remove(addedParameter);
                            var selectedItem = _selectedItems.FirstOrDefault(x => int.Parse(x.Value) == addedParameter.Value1);
                            if (selectedItem != null)
                                _selectedItems.Remove(selectedItem);

                            if (addedParameter.Value1 == param.Value1)
                                canAddParameter = false;
                        }

                    }
                    else if (param.Type == AjaxFilterParameterType.PriceRange)
                    {
                        var addedParameter = Parameters.FirstOrDefault(x => x.Type == AjaxFilterParameterType.PriceRange);
                        if (addedParameter != null)
                        {
                            Parameters.Remove(addedParameter);
                            var selectedItem = _selectedItems.FirstOrDefault(x => int.Parse(x.Value) == addedParameter.Value1);
                            if (selectedItem != null)
                                _selectedItems.Remove(selectedItem);

                            if (addedParameter.Value1 == param.Value1)
                                canAddParameter = false;
                        }

                    }
                }
                // False only when a filter of the same value was just removed. A holder without an
                // Item adds a parameter with no breadcrumb.
                if (canAddParameter)
                {
                    Parameters.Add(param);

                    if (holder.Item != null)
                    {
                        _selectedItems.Add(GetSelectedCategoryItemFromHolder(holder));
                    }
                }
                SetSelectedCategoryForMenu();
                UpdateData();
            }
            catch (Exception ex)
            {
                // Puts both lists back as they were before this call. UpdateData is skipped, so
                // the shown catalog stays unchanged.
                ReturnParamsFromTemp();
            }
        }

        /// <summary>
        /// Removes the first Brand, Filter or SpecificationAttribute entry from each list on its
        /// own; PriceRange entries stay. No refresh follows, and exceptions are swallowed.
        /// </summary>
        public void RemoveFilterParameter()
        {
            try
            {
                if (Parameters == null)
                {
                    return;
                }
                var filterParameter = Parameters.FirstOrDefault(x => x.Type == AjaxFilterParameterType.Brand || x.Type == AjaxFilterParameterType.Filter || x.Type == AjaxFilterParameterType.SpecificationAttribute);
                if (filterParameter != null)
                {
                    Parameters.Remove(filterParameter);
                }

                if (SelectedItems == null)
                {
                    return;
                }
                var filterItem = _selectedItems.FirstOrDefault(x => x.Type == AjaxFilterParameterType.Brand || x.Type == AjaxFilterParameterType.Filter || x.Type == AjaxFilterParameterType.SpecificationAttribute);
                if (filterItem != null)
                {
                    _selectedItems.Remove(filterItem);
                }

            }
            catch (Exception ex)
            {

            }
        }



        /// <summary>
        /// Same snapshot-then-replace pattern as AddParameter, for recipe paths. Nothing here
        /// restores the snapshot or refreshes the catalog. Parameters must be non-empty unless the
        /// new parameter is RecipeCatalog, since later branches read lastParam.Type.
        /// </summary>
        public void AddRecipeParameter(AjaxFilterItemHolder holder)
        {
            _tempParameters = Parameters.ToArray();
            _tempSelectedItems = _selectedItems.ToArray();

            var param = holder.Parameter;
            var lastParam = Parameters.LastOrDefault();
            var lastItem = _selectedItems.LastOrDefault();

            if (param.Type == AjaxFilterParameterType.RecipeCatalog)
            {
                // RecipeCatalog starts a new recipe path from empty lists.
                Parameters.Clear();
                _selectedItems.Clear();
            }
            else if (!RecipeProductCatalogViewModel.Instance.IsSearch && lastParam.Type == AjaxFilterParameterType.Recipe && param.Type == AjaxFilterParameterType.Recipe)
            {
                Parameters.Remove(lastParam);
                _selectedItems.Remove(lastItem);
            }
            else if (RecipeProductCatalogViewModel.Instance.IsSearch && Parameters.Count > 2)
            {
                Parameters.Remove(lastParam);
                _selectedItems.Remove(lastItem);
            }
            else if (param.Type == AjaxFilterParameterType.Filter && lastParam.Type == AjaxFilterParameterType.Filter)
            {
                Parameters.Remove(lastParam);
                _selectedItems.Remove(lastItem);
            }

            Parameters.Add(param);
            // A breadcrumb is always added here, so holder.Item must not be null, because
            // GetSelectedCategoryItemFromHolder calls Item.GetType().
            _selectedItems.Add(GetSelectedCategoryItemFromHolder(holder));

            SetSelectedCategoryForMenu();
        }

        /// <summary>
        /// Replaces the whole path with the given holders. The first holder clears both lists, and
        /// consecutive Ingredient holders collapse to the last one. Example: [Cat 3, Ingr 5, Ingr
        /// 8] gives [Cat 3, Ingr 8]. An empty holder list leaves the lists as they are but still
        /// refreshes.
        /// </summary>
        public void AddParameters(List<AjaxFilterItemHolder> holders, string searchQuery = "")
        {
            _tempParameters = Parameters.ToArray();
            _tempSelectedItems = _selectedItems.ToArray();

            if (string.IsNullOrEmpty(searchQuery))
            {
                _searchQuery = null;
            }
            else
            {
                SearchQuery = searchQuery;
            }

            int i = 0;
            foreach (var h in holders)
            {
                var lastParam = Parameters.LastOrDefault();
                var lastItem = _selectedItems.LastOrDefault();

                var param = h.Parameter;
                // i++ is compared before it increments, so only the first holder clears the lists.
                if (i++ == 0)
                {
                    Parameters.Clear();
                    _selectedItems.Clear();
                }
                else if (lastParam != null)
                {
                    if (lastParam.Type == AjaxFilterParameterType.Ingredient && param.Type == AjaxFilterParameterType.Ingredient)
                    {
                        Parameters.Remove(lastParam);
                        _selectedItems.Remove(lastItem);
                    }
                }

                Parameters.Add(param);

                if (h.Item != null)
                {
                    _selectedItems.Add(GetSelectedCategoryItemFromHolder(h));
                }
            }

            SetSelectedCategoryForMenu();

            // Recipe paths are loaded by their own view model, so no catalog refresh runs for
            // them.
            if (!IsRecipes)
            {
                UpdateData();
            }
        }

        /// <summary>
        /// Pairs entries by index and stops at the shorter list. Example: 3 parameters and 2
        /// breadcrumbs give 2 holders. When a parameter has no breadcrumb, later pairs are shifted.
        /// </summary>
        public List<AjaxFilterItemHolder> GetAjaxFilterItemHolderList()
        {
            var list = new List<AjaxFilterItemHolder>();
            for (int i = 0; i < Parameters.Count; i++)
            {
                if (i < _selectedItems.Count)
                {
                    list.Add(new AjaxFilterItemHolder(Parameters[i], _selectedItems[i]));
                }
            }

            return list;
        }

        /// <summary>
        /// Cuts the path back to just after the category e, or empties both lists when e is 0.
        /// Example: [Store, Cat 4, Cat 9, Brand 2] with e 4 becomes [Store, Cat 4]. Returns false,
        /// with no refresh, when the path is empty, when e is already the last category, or when e
        /// is not in the path.
        /// </summary>
        public bool GoToCategoryLevel(int e)
        {
            if (e == 0)
            {
                Parameters.Clear();
                _selectedItems.Clear();
            }
            else
            {
                var lastParam = Parameters.LastOrDefault();
                if (lastParam == null || (lastParam.Type == AjaxFilterParameterType.Category && lastParam.Value1 == e))
                {
                    return false;
                }
                var param = Parameters.FirstOrDefault(x => x.Type == AjaxFilterParameterType.Category && x.Value1 == e);
                var index = Parameters.IndexOf(param);

                var removedItem = _selectedItems.FirstOrDefault(x => x.Type == AjaxFilterParameterType.Category && x.Value == e.ToString());
                // The breadcrumb is matched by its string Value. If none matches, iii is -1 and
                // the RemoveRange below starts at 0, which empties the breadcrumbs.
                var iii = _selectedItems.IndexOf(removedItem);
                if (index < 0)
                {
                    return false;
                }
                Parameters.RemoveRange(index + 1, Parameters.Count - index - 1);
                _selectedItems.RemoveRange(iii + 1, _selectedItems.Count - iii - 1);
            }

            SetSelectedCategoryForMenu();

            UpdateData();

            return true;
        }

        /// <summary>
        /// Removes the matching parameter and everything after it, unlike GoToCategoryLevel, which
        /// keeps the target. Value1 0 keeps only the first parameter and clears the breadcrumbs.
        /// Example: removing Cat 4 from [Store, Cat 4, Cat 9] leaves [Store].
        /// </summary>
        public void RemoveFrom(AjaxFilterParameterModel parameter)
        {
            if (parameter.Value1 == 0)
            {
                try
                {
                    if (Parameters.Count > 1)
                    {
                        Parameters.RemoveRange(1, Parameters.Count - 1);
                    }

                    _selectedItems.Clear();
                }
                catch (Exception ex)
                {
                    // Wraps the failure with the list count for logging and rethrows, so no
                    // refresh follows.
                    throw new Exception("ProductCatalogViewModel.RemoveFrom(from if statement):categoryId:" + parameter.categoryId.ToString() + ", Parameters.Count:" + Parameters.Count.ToString() + "," + ex.Message, ex);
                }
            }
            else
            {
                var i = 0;
                var ii = 0;
                try
                {
                    // Both lists stay untouched unless a parameter and a breadcrumb of the same
                    // type and value are found. A miss returns early with no refresh.
                    var param = Parameters.FirstOrDefault(x => x.Type == parameter.Type && x.Value1 == parameter.Value1);
                    if (param == null)
                    {
                        return;
                    }
                    i = Parameters.IndexOf(param);
                    var removedItem = _selectedItems.FirstOrDefault(x => x.Type == parameter.Type && x.Value == parameter.Value1.ToString());
                    if (removedItem == null)
                    {
                        return;
                    }
                    ii = _selectedItems.IndexOf(removedItem);


                    if (i >= 0 && Parameters.Count > i)
                    {
                        Parameters.RemoveRange(i, Parameters.Count - i);
                    }

                    if (ii >= 0 && _selectedItems.Count > ii)
                    {
                        _selectedItems.RemoveRange(ii, _selectedItems.Count - ii);
                    }

                }
                catch (Exception ex)
                {
                    throw new Exception("ProductCatalogViewModel.RemoveFrom(from else statement):category id : " + parameter.categoryId.ToString() + ",parameter value : " + parameter.Value1.ToString() + ",Parameters Count : " + Parameters.Count.ToString() + ",_selectedItems Count : " + _selectedItems.Count.ToString() + ",ind : " + i.ToString() + ",indS : " + ii.ToString() + "," + ex.Message, ex);
                }
            }

            SetSelectedCategoryForMenu();

            UpdateData();
        }

        /// <summary>
        /// Handles a tap on a breadcrumb. The branches pick the index i from which Parameters is
        /// cut, and each branch trims the breadcrumbs itself; the cut of Parameters comes after the
        /// branches. Recipe paths are not refreshed here.
        /// </summary>
        public void RemoveFrom(SelectedCategoryItem item)
        {
            try
            {
                var i = 0;
                var ii = 0;
                if (isSearch || IsSpecialsOrFavorites)
                {
                    if (IsRecipes)
                    {
                        // An empty Value is the search breadcrumb. It keeps the first breadcrumb
                        // and the first parameter, since i becomes 1.
                        if (string.IsNullOrEmpty(item.Value))
                        {
                            SearchQuery = null;
                            i = 1;
                            _selectedItems.RemoveRange(i, _selectedItems.Count - 1);
                        }
                        else if (item.Value != "1")
                        {
                            i = 2;
                            _selectedItems.RemoveRange(i, _selectedItems.Count - i);
                        }
                        else
                        {
                            SearchQuery = null;
                            i = 0;
                            _selectedItems.Clear();
                        }
                    }
                    else
                    {
                        // Removing the search breadcrumb clears the query and every breadcrumb;
                        // with i at 0, every parameter is removed as well.
                        if (string.IsNullOrEmpty(item.Value))
                        {
                            i = 0;
                            _searchQuery = null;
                            _selectedItems.RemoveRange(i, _selectedItems.Count - i);
                        }
                        else
                        {

                            // The parameter is looked up by value alone, whatever its type, and
                            // Convert.ToInt32 throws on a non-numeric Value, which the outer catch
                            // rethrows.
                            var param = Parameters.FirstOrDefault(x => x.Value1 == Convert.ToInt32(item.Value));
                            if (param == null)
                            {
                                return;
                            }
                            i = Parameters.IndexOf(param);
                            var removedItem = _selectedItems.FirstOrDefault(x => x.Value == item.Value);
                            if (removedItem == null)
                            {
                                return;
                            }
                            ii = _selectedItems.IndexOf(removedItem);

                            if (i < 0)
                            {
                                return;
                            }

                            // In a specials or favorites path every breadcrumb goes, while
                            // Parameters is still cut only from i.
                            if (IsSpecialsOrFavorites)
                            {
                                _selectedItems.Clear();
                            }
                            else
                            {
                                _selectedItems.RemoveRange(ii, _selectedItems.Count - ii);
                            }
                        }
                    }
                }
                else if (item.Value != null)
                {
                    // Outside search and specials, both type and value must match. If no parameter
                    // matches, i stays 0 and the cut below empties Parameters, while the
                    // breadcrumbs are trimmed only if one of them matches.
                    var param = Parameters.FirstOrDefault(x => x.Value1 == Convert.ToInt32(item.Value) && x.Type == item.Type);
                    if (param != null)
                    {
                        i = Parameters.IndexOf(param);
                    }

                    var removedItem = _selectedItems.FirstOrDefault(x => x.Value == item.Value && x.Type == item.Type);
                    if (removedItem != null)
                    {
                        ii = _selectedItems.IndexOf(removedItem);
                        if (ii >= 0)
                        {
                            _selectedItems.RemoveRange(ii, _selectedItems.Count - ii);
                        }
                    }

                }
                else
                {
                    i = 0;
                    _selectedItems.Clear();
                }

                // Common cut for every branch. Example: i 2 on [Store, Cat 4, Cat 9, Brand 3]
                // leaves [Store, Cat 4].
                Parameters.RemoveRange(i, Parameters.Count - i);
                SetSelectedCategoryForMenu();

                if (!IsRecipes && !IsRecipe)
                {
                    UpdateData();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ProductCatalogViewModel.RemoveFrom." + ex.Message, ex);
            }

        }

        /// <summary>
        /// The deepest Category parameter becomes the menu's selected category. With no Category in
        /// the path, the previous selection is left as it was.
        /// </summary>
        protected void SetSelectedCategoryForMenu()
        {
            AjaxFilterParameterModel param = Parameters.LastOrDefault(x => x.Type == AjaxFilterParameterType.Category);
            if (param != null)
            {
                _ajaxFilterMenu.SelectedCategoryId = param.Value1;
            }
        }

        /// <summary>
        /// Steps back one breadcrumb. Returns false, doing nothing, when there are no breadcrumbs.
        /// Example: a search for "milk" with the single breadcrumb "milk" clears the query and that
        /// breadcrumb but keeps Parameters.
        /// </summary>
        public bool GoBackOneLevel()
        {
            bool result = _selectedItems.Count > 0;
            if (result)
            {
                if (isSearch || IsSpecialsOrFavorites)
                {
                    if (_selectedItems.Count == 1 && isSearch)
                    {
                        _searchQuery = null;
                    }
                    else
                    {
                        // This path assumes Parameters is non-empty, since it removes at Count -
                        // 1.
                        Parameters.RemoveAt(Parameters.Count - 1);
                    }
                    _selectedItems.RemoveAt(_selectedItems.Count - 1);
                    SetSelectedCategoryForMenu();
                    UpdateData();
                }
                else
                {
                    RemoveLastParam();
                    SetSelectedCategoryForMenu();
                    UpdateData();
                }
            }

            return result;
        }

        /// <summary>
        /// A lone Store parameter is kept so the path still names the store, but the last
        /// breadcrumb is removed in any case. Example: [Store] with breadcrumbs [X] becomes [Store]
        /// with no breadcrumbs.
        /// </summary>
        public void RemoveLastParam()
        {
            if (Parameters.Count > 0)
            {
                if (Parameters.Count == 1 && Parameters[0].Type == AjaxFilterParameterType.Store)
                {

                }
                else
                {
                    Parameters.RemoveAt(Parameters.Count - 1);
                }
            }
            if (_selectedItems.Count > 0)
            {
                _selectedItems.RemoveAt(_selectedItems.Count - 1);
            }
        }

        /// <summary>
        /// Returns false, without a request, when the query equals the stored one using ordinal
        /// string equality, so a change of case counts as a new search. Breadcrumbs are not
        /// touched; AddSearchParam adds the search breadcrumb.
        /// </summary>
        public bool SearchWithQuery(string query, bool isScan)
        {
            if (SearchQuery == query)
            {
                return false;
            }
            SearchQuery = query;

            IsScan = isScan;

            UpdateData();
            return true;
        }

        public bool SearchWithQueryRecipe(string query)
        {
            SearchQuery = query;

            // The result comes from the recipe view model, so this class's catalog is not
            // refreshed.
            return RecipeProductCatalogViewModel.Instance.SearchWithQuery(query);
        }



        /// <summary>
        /// ClearSpecialsAndFavoritesParams leaves the Store parameter at index 0, so the Filter
        /// added here sits at index 1, where IsSpecials and IsSpecialsOrFavorites look for it.
        /// </summary>
        public void GetSpecials()
        {
            ClearSpecialsAndFavoritesParams();
            Parameters.Add(new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Filter, Value1 = 1, categoryId = 0 });
            // Its breadcrumb is the level that Back leaves, as a slide's "specials" link has one.
            _selectedItems.Add(new SelectedCategoryItem { Text = "Specials", Value = "1", Selected = true, Type = AjaxFilterParameterType.Filter });
            UpdateData();
        }

        public void GetFavorites()
        {
            ClearSpecialsAndFavoritesParams();
            Parameters.Add(new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Filter, Value1 = 2, categoryId = 0 });
            _selectedItems.Add(new SelectedCategoryItem { Text = "Favorites", Value = "2", Selected = true, Type = AjaxFilterParameterType.Filter });
            UpdateData();
        }

        /// <summary>
        /// Clears the query and the breadcrumbs and cuts Parameters down to a leading Store
        /// parameter. When Parameters does not start with Store, it is emptied, and
        /// CheckStoreParameter then always adds Store because its early return needs a non-empty
        /// list.
        /// </summary>
        public void ClearSpecialsAndFavoritesParams()
        {
            SearchQuery = null;
            _tempParameters = Parameters.ToArray();
            _tempSelectedItems = _selectedItems.ToArray();

            if (Parameters.Any() && Parameters[0].Type == AjaxFilterParameterType.Store)
            {
                Parameters.RemoveRange(1, Parameters.Count - 1);
            }
            else
            {
                Parameters.Clear();
                CheckStoreParameter();
            }

            if (_selectedItems.Any())
            {
                _selectedItems.Clear();
            }
        }

        /// <summary>
        /// Does nothing while the store is closed, and the two flags are left as they were. Both
        /// calls below are async void, so they run concurrently and this returns before either
        /// result arrives.
        /// </summary>
        public void UpdateData(bool isKeepParams = false, bool isFromDeliveryDate = false)
        {
            if (WorkContext.Instance.IsStoreClosed)
            {
                return;
            }
            IsKeepParams = isKeepParams;
            IsFromDeliveryDate = isFromDeliveryDate;
            cacheCategoryTree();
            UpdateCatalogList();
        }

        public int ParameterSelectedStoreId
        {
            get { return _parameterSelectedStoreId; }
            // Written only by CheckStoreParameter, and only when it appends a new Store parameter.
            protected set { _parameterSelectedStoreId = value; }
        }

        public int SelectedStoreId
        {
            get
            {
                var context = WorkContext.Instance;
                // Falls back to store 1 when the context gives no value.
                return context?.StoreId ?? 1;
            }
        }

        /// <summary>
        /// Makes sure the path carries the current store. The early return trusts the recorded id
        /// and does not check that a Store parameter exists. A missing Store is appended at the end
        /// of the list. Existing Store parameters are rewritten in place without updating the
        /// recorded id, so the next call rewrites them again. Example: [Store 5, Cat 4] with store
        /// 3 becomes [Store 3, Cat 4].
        /// </summary>
        private void CheckStoreParameter()
        {
            try
            {
                var selectedStoreId = SelectedStoreId;
                if (ParameterSelectedStoreId == selectedStoreId && Parameters.Any())
                {
                    return;
                }

                if (!Parameters.Any(x => x.Type == AjaxFilterParameterType.Store))
                {
                    Parameters.Add(new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Store, Value1 = selectedStoreId });
                    ParameterSelectedStoreId = selectedStoreId;
                }
                else
                {
                    for (int i = 0; i < Parameters.Count; i++)
                    {
                        if (Parameters[i].Type == AjaxFilterParameterType.Store)
                        {
                            Parameters[i].Value1 = selectedStoreId;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception(ex, nameof(ProductCatalogViewModel) + '.' + nameof(CheckStoreParameter));
            }
        }

        /// <summary>
        /// async void, so UpdateData cannot wait for it. Paths starting with RecipeCatalog are
        /// handed to the recipe view model; other paths fetch the product list with the current
        /// Parameters and query.
        /// </summary>
        public async void UpdateCatalogList()
        {
            if (Catalog != null)
            {
                // The flag is set on the catalog being replaced. When the result is non-null, a
                // new CatalogViewModel takes its place.
                Catalog.IsBusy = true;
            }
            if (Parameters != null && Parameters.Count > 0 && Parameters.FirstOrDefault().Type == AjaxFilterParameterType.RecipeCatalog)
            {
                RecipeProductCatalogViewModel.Instance.UpdateData(false);
            }
            else
            {
                CheckStoreParameter();
                sFilterResult result = await _storeClient.GetProductListAsync(new sPagingModel(), Parameters, _searchQuery, IsScan, IsCatalogSearch, IsKeepParams);
                IsKeepParams = false;
                if (result != null)
                {
                    Catalog = new CatalogViewModel(result);
                    // An empty recipe result still raises the update event, but skips the menu
                    // refresh.
                    if (IsRecipe && Catalog.Categories.Count == 0 && !Catalog.HasProducts)
                    {
                        OnCatalogUpdated?.Invoke(null, Catalog);
                    }
                    else
                    {
                        UpdateCatalogUI();
                    }
                }
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the menu and filters refresh when there are several
        /// products, any categories, or a recipe. Example: one product and no categories skips both
        /// refreshes, but the update event still fires.
        /// </summary>
        private void UpdateCatalogUI()
        {
            if (Catalog.HasProducts && Catalog.Products.Count > 1 || Catalog.Categories.Count > 0 || IsRecipe)
            {
                UpdateNavigationMenu();
                if (!IsRecipe)
                {
                    UpdateFilter();
                }
            }

            OnCatalogUpdated?.Invoke(null, Catalog);
        }

        public void UpdateNavigationMenu()
        {
            try
            {
                // A stored query that no longer matches the first breadcrumb replaces Parameters
                // with a new empty collection before the menu is requested.
                if (!string.IsNullOrEmpty(_searchQuery) && _selectedItems.Count > 0 && _selectedItems[0].Text != _searchQuery)
                {
                    Parameters = new AjaxFilterParameters();
                }

                // When there is no query and the left-menu lists already hold data, the menu is
                // built locally from those lists. Favorites, specials, passover and recipe paths
                // always request the menu instead.
                if (string.IsNullOrEmpty(_searchQuery) && LeftMenuCategoryModel.Count > 0 && LeftMenuBreadCrumpsCategoryModel.Count > 0 && !IsFavorites && !IsSpecials && !IsPassover && !IsRecipe)
                {
                    var model = new AFCategoriesModel() { List = LeftMenuCategoryModel, BreadCrumbs = LeftMenuBreadCrumpsCategoryModel };
                    try
                    {
                        var menu = Mapper.Map<AFCategoriesModel, NavigationMenuCategoriesModel>(model);
                        AjaxFilterMenu = new FilterMenuViewModel(menu);
                        OnFilterMenuUpdated?.Invoke(null, AjaxFilterMenu);
                    }
                    catch (Exception ex) { }
                }
                else
                {
                    // The outer try only covers starting this request. Anything thrown inside the
                    // continuation, including by task.Result, stays with the continuation task,
                    // and the inner catch swallows mapping errors.
                    _storeClient.GetCategoriesAsync(Parameters.Json, _searchQuery).ContinueWith(task =>
                    {
                        sCategories result = task.Result;
                        if (result != null)
                        {
                            try
                            {
                                var menu = Mapper.Map<AFCategoriesModel, NavigationMenuCategoriesModel>(result.Model);
                                AjaxFilterMenu = new FilterMenuViewModel(menu);
                                // Runs after the new menu is assigned, because the slider check
                                // reads AjaxFilterMenu's selected categories.
                                checkSelectedItemsForSlider();
                                OnFilterMenuUpdated?.Invoke(null, AjaxFilterMenu);
                            }
                            catch (Exception ex) { }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception(ex, nameof(ProductCatalogViewModel) + '.' + nameof(UpdateNavigationMenu));
            }
        }


        /// <summary>
        /// Starts the brand and specification attribute requests side by side, and their completion
        /// order is not fixed. Each continuation reads Parameters again when its response arrives
        /// to find the deepest category id, which is 0 when none is present.
        /// </summary>
        public void UpdateFilter()
        {
            RecipeProductCatalogViewModel.Instance.ClearFilter();
            CheckStoreParameter();
            _storeClient.GetBrandsAsync(Parameters.Json, _searchQuery).ContinueWith(task =>
            {
                AFBrandsListModel result = task.Result;
                int count = 0;

                if (result != null)
                {
                    var lastCategoryParameter = Parameters.LastOrDefault(x => x.Type == AjaxFilterParameterType.Category);
                    var catId = lastCategoryParameter != null ? lastCategoryParameter.Value1 : 0;
                    BrandFilter = new BrandFilterViewModel(result, catId);
                    // When the result is null, the count stays 0 and the previous BrandFilter is
                    // kept, yet the event still fires.
                    count = BrandFilter.Brands.Count;
                }
                FilterUpdated(count);
            });

            _storeClient.GetSpecificationAttributesAsync(Parameters.Json, _searchQuery).ContinueWith(task =>
            {
                AFSpecificationAttributeListModel result = task.Result;
                int count = 0;
                if (result != null)
                {
                    var lastCategoryParameter = Parameters.LastOrDefault(x => x.Type == AjaxFilterParameterType.Category);
                    var catId = lastCategoryParameter != null ? lastCategoryParameter.Value1 : 0;
                    SpecialAttributeFilter = new SpecialAttributeFilterViewModel(result, catId);
                    count = SpecialAttributeFilter.SpecialAttributes.Count;
                }
                OnSpecialAttributeFilterUpdated?.Invoke(null, count);
            });

        }

        /// <summary>
        /// Raises the brand event with the given count; the brand continuation calls it.
        /// </summary>
        public void FilterUpdated(int count)
        {
            OnBrandFilterUpdated?.Invoke(null, count);
        }

        /// <summary>
        /// Resets the query and both lists, then refreshes. The Store parameter comes back through
        /// CheckStoreParameter, because the empty list rules out its early return.
        /// </summary>
        public void Clear()
        {
            _searchQuery = null;
            if (_selectedItems.Any() || Parameters.Any())
            {
                Parameters.Clear();
                _selectedItems.Clear();
            }
            UpdateData();
        }

        /// <summary>
        /// Stricter than isSearch. Example: query "milk" with first breadcrumb "milk" gives true,
        /// while the same query with no breadcrumbs gives false.
        /// </summary>
        public bool IsSearch
        {
            get
            {
                return _selectedItems != null && _selectedItems.Count > 0 && _selectedItems[0].Text == SearchQuery;
            }
        }

        /// <summary>
        /// Turns the stored query into the single breadcrumb, keeping only the first parameter when
        /// older breadcrumbs exist. The search breadcrumb has no Value and no matching parameter.
        /// Errors are swallowed.
        /// </summary>
        public void AddSearchParam()
        {
            try
            {
                if (!string.IsNullOrEmpty(SearchQuery))
                {
                    if (_selectedItems.Any())
                    {
                        Parameters.RemoveRange(1, Parameters.Count - 1);
                        _selectedItems.Clear();
                    }
                    _selectedItems.Add(new SelectedCategoryItem { Text = SearchQuery, Type = AjaxFilterParameterType.Search });
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// With more than one breadcrumb, the last pair is replaced; otherwise the new pair is
        /// appended. Afterwards the last parameter is Recipe with Value1 2, and the last breadcrumb
        /// holds the query text.
        /// </summary>
        public void AddSearchRecipeParam()
        {
            if (_selectedItems.Count > 1)
            {
                Parameters.Remove(Parameters.Last());
                _selectedItems.Remove(_selectedItems.Last());
            }

            _selectedItems.Add(new SelectedCategoryItem { Text = SearchQuery, Type = AjaxFilterParameterType.Search });
            Parameters.Add(new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Recipe, Value1 = 2, categoryId = 0 });
        }

        /// <summary>
        /// Both lists are emptied first. If either snapshot is null, both lists stay empty. The
        /// snapshots remain, so a repeated call restores the same state.
        /// </summary>
        public void ReturnParamsFromTemp()
        {
            try
            {
                _selectedItems.Clear();
                Parameters.Clear();
                if (_tempSelectedItems != null && _tempParameters != null)
                {
                    _selectedItems.Add(_tempSelectedItems);
                    Parameters.Add(_tempParameters);
                }
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Text comes from the holder's Item, matched by exact runtime type, so a subclass or any
        /// unlisted type gets empty text. Value and Type come from the parameter. Example: a Brand
        /// parameter with Value1 12 gives Value "12" and Type Brand.
        /// </summary>
        public SelectedCategoryItem GetSelectedCategoryItemFromHolder(AjaxFilterItemHolder holder)
        {
            string text = "";
            if (holder.Item.GetType() == typeof(CategoryListItemModel) || holder.Item.GetType() == typeof(CategoryTreeItemModel))
            {
                var castedItem = holder.Item as CategoryListItemModel;
                text = castedItem.N;
            }
            else if (holder.Item.GetType() == typeof(NavigationMenuCategoryModel))
            {
                var castedItem = holder.Item as NavigationMenuCategoryModel;
                text = castedItem.Title;
            }
            else if (holder.Item.GetType() == typeof(AFSpecificationAttributeOptionModel))
            {
                var castedItem = holder.Item as AFSpecificationAttributeOptionModel;
                text = castedItem.SPAOptionTitle;
            }
            else if (holder.Item.GetType() == typeof(AFBrandModel))
            {
                var castedItem = holder.Item as AFBrandModel;
                text = castedItem.Title;
            }
            else if (holder.Item.GetType() == typeof(RecipeProductViewModel))
            {
                var castedItem = holder.Item as RecipeProductViewModel;
                text = castedItem.Catalog.Title;
            }
            else if (holder.Item.GetType() == typeof(RecipeIngredientModel))
            {
                var castedItem = holder.Item as RecipeIngredientModel;
                text = castedItem.IngredientName;
            }
            else if (holder.Item.GetType() == typeof(SelectedCategoryItem))
            {
                var castedItem = holder.Item as SelectedCategoryItem;
                text = castedItem.Text;
            }
            else if (holder.Item.GetType() == typeof(NavigationItemModel))
            {
                var castedItem = holder.Item as NavigationItemModel;
                text = castedItem.Title;
            }

            var value = holder.Parameter.Value1;

            return new SelectedCategoryItem { Value = value.ToString(), Text = text, Selected = true, Type = holder.Parameter.Type };
        }

        /// <summary>
        /// Rebuilds the category path of a cart item, then loads it through AddParameters. Names
        /// are split on '/' and ids on ','; when the counts differ, nothing happens. Example: names
        /// "A/B" and ids "4,9" give Cat 4 with no parent, then Cat 9 with parent 4.
        /// </summary>
        public void OpenProductDetail(ClientShoppingCartItem item)
        {
            try
            {
                if (item != null)
                {
                    var storeProductId = item.storeProductId;
                    var productId = item.ProductId;

                    if (!string.IsNullOrEmpty(item.CategoriesNamePath) && !string.IsNullOrEmpty(item.CategoriesPath))
                    {
                        var categoryNames = item.CategoriesNamePath.Split('/');
                        var categoryIds = item.CategoriesPath.Split(',');

                        if (categoryNames.Length == categoryIds.Length)
                        {
                            List<AjaxFilterItemHolder> holds = new List<AjaxFilterItemHolder>();

                            for (int i = 0; i < categoryNames.Length; i++)
                            {
                                // Each item is a SelectedCategoryItem, so its text is kept by
                                // GetSelectedCategoryItemFromHolder, which also gives it type
                                // Category from the parameter. int.Parse accepts surrounding
                                // spaces, so "4, 9" parses, and a failed parse is logged by the
                                // catch.
                                holds.Add(new AjaxFilterItemHolder(new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Category, Value1 = int.Parse(categoryIds[i]), categoryId = i > 0 ? int.Parse(categoryIds[i - 1]) : (int?)null }, new SelectedCategoryItem { Text = categoryNames[i].Trim(), Value = categoryIds[i] }));
                            }

                            // Set before the path loads, so it is already in place when the
                            // catalog refresh starts.
                            CartProductId = productId;
                            AddParameters(holds);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception(ex, nameof(ProductCatalogViewModel) + '.' + nameof(OpenProductDetail));
            }
        }

        public void ClearFilter()
        {
            // PriceRangeFilter is not cleared here.
            SpecialAttributeFilter = null;
            BrandFilter = null;
        }

        /// <summary>
        /// Local time of the last non-null tree fetch. It stays at its default until the first
        /// success.
        /// </summary>
        private DateTime categoryTreeCachedTime;

        /// <summary>
        /// async void, started by UpdateData without awaiting. The fetch result replaces the cache
        /// before the null check, so a null result drops the old tree and the next call fetches
        /// again.
        /// </summary>
        private async void cacheCategoryTree()
        {
            try
            {
                if (checkCategoryTreePullNeeded())
                {
                    _categoryTreeItemModels = await StoreClient.Instance.GetCategoryTreeAsync();
                    if (_categoryTreeItemModels != null)
                    {
                        categoryTreeCachedTime = DateTime.Now;
                        updateCategoryTreeItemImagePath(_categoryTreeItemModels);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception(ex, nameof(ProductCatalogViewModel) + '.' + nameof(cacheCategoryTree));
            }
        }

        private List<CategoryTreeItemModel> _categoryTreeItemModels;
        /// <summary>
        /// A fresh tree is needed when none is cached, or when the path ends at a Category and the
        /// cache is older than the limit. Example: cached 70 minutes ago with a final Category
        /// gives true, while a final Brand gives false at any age.
        /// </summary>
        private bool checkCategoryTreePullNeeded()
        {
            try
            {
                if (_categoryTreeItemModels == null)
                {
                    return true;
                }

                if (Parameters != null && Parameters.Count > 0
                     && Parameters[Parameters.Count - 1].Type == AjaxFilterParameterType.Category
                    && DateTime.Now - categoryTreeCachedTime > TimeSpan.FromMinutes(CATEGORY_TREE_CACHE_MINUTE_LIMIT))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception(ex, nameof(ProductCatalogViewModel) + '.' + nameof(checkCategoryTreePullNeeded));
            }
            return false;
        }

        /// <summary>
        /// Prefixes the CDN base to image paths that do not contain "http" in any case, then
        /// recurses into children. An exception ends only the level being walked, because each
        /// recursive call catches its own.
        /// </summary>
        private void updateCategoryTreeItemImagePath(List<CategoryTreeItemModel> treeItemModels)
        {
            try
            {
                foreach (var item in treeItemModels)
                {
                    if (!string.IsNullOrEmpty(WorkContext.Instance.ImageCdnUrl) && !item.iU.ToLower().Contains("http"))
                    {
                        item.iU = WorkContext.Instance.ImageCdnUrl + item.iU;
                    }

                    if (item.List != null && item.List.Count > 0)
                    {
                        updateCategoryTreeItemImagePath(item.List);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception(ex, nameof(ProductCatalogViewModel) + '.' + nameof(updateCategoryTreeItemImagePath));
            }
        }

        /// <summary>
        /// Walks Parameters down the cached tree: Store sets the root level and a "Home"
        /// breadcrumb, and each Category moves to the child whose parent id and id match, while
        /// categories that match nothing are skipped. It returns the deepest level that has
        /// children, or null when the path reaches a leaf, since products must then come from the
        /// server. Any failure clears the cache so it is fetched again.
        /// </summary>
        private CatalogViewModel getCatalogFromCachedTree()
        {
            try
            {
                if (_categoryTreeItemModels == null)
                {
                    return null;
                }

                if (Parameters == null || Parameters.Count == 0)
                {
                    return null;
                }

                List<CategoryTreeItemModel> categories = null;

                // Cleared first, so the breadcrumb list is rebuilt even when the method returns
                // null.
                LeftMenuBreadCrumpsCategoryModel.Clear();


                var parentCategory = _categoryTreeItemModels;
                var productFound = false;
                try
                {
                    foreach (var parameter in Parameters)
                    {
                        if (parameter.Type == AjaxFilterParameterType.Store && parentCategory != null)
                        {
                            categories = parentCategory;
                            LeftMenuBreadCrumpsCategoryModel.Add(new AFCategoryModel() { Title = "Home" });
                            continue;
                        }
                        if (parameter.Type == AjaxFilterParameterType.Category && parentCategory != null)
                        {
                            var category = parentCategory.FirstOrDefault(model => model.pId == parameter.categoryId && model.Id == parameter.Value1);
                            if (category != null)
                            {
                                parentCategory = category.List;
                                // Only a category with children adds a breadcrumb and becomes the
                                // menu level. A leaf marks the path as ending at products.
                                if (parentCategory != null && parentCategory.Count > 0)
                                {
                                    LeftMenuBreadCrumpsCategoryModel.Add(new AFCategoryModel() { Title = category.N, Id = category.Id, CategoryId = category.Id });
                                    categories = parentCategory;
                                }
                                else
                                {
                                    productFound = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("First block. Params: " + Parameters.Json + ". Exception: " + ex.Message, ex);
                }
                try
                {
                    if (categories != null && categories.Count > 0)
                    {
                        var lastCategoryParameter = Parameters.LastOrDefault(x => x.Type == AjaxFilterParameterType.Category);
                        // Menu entries are sorted by title, and the deepest Category parameter
                        // marks the selected one. Example: tree root 4 with child 9 as a leaf, and
                        // path [Store, Cat 4, Cat 9]: the menu lists 4's children with 9 selected,
                        // and the result is null.
                        LeftMenuCategoryModel = categories.Select(it => new AFCategoryModel() { CategoryId = it.Id, SeName = it.N, Title = it.N, ParentCategoryId = it.pId, IsSelected = lastCategoryParameter?.Value1 == it.Id }).OrderBy(it => it.Title).ToList();

                        if (productFound)
                        {
                            return null;
                        }

                        return new CatalogViewModel(categories);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Second block." + ex.Message, ex);
                }
            }
            catch (Exception ex)
            {
                _categoryTreeItemModels = null;
                Logger.Instance.Exception(ex, nameof(ProductCatalogViewModel) + '.' + nameof(getCatalogFromCachedTree));
            }

            return null;
        }

        /// <summary>
        /// After arriving from a slider, rebuilds the breadcrumbs when the path has parameters but
        /// no breadcrumbs. Each selected menu category is looked up at the current tree level and
        /// then descended into, and unknown ids are skipped. The flag is reset only when this
        /// rebuild runs, so later menu updates do not add the breadcrumbs again.
        /// </summary>
        private void checkSelectedItemsForSlider()
        {
            try
            {
                if (IsFromSlider && _parameters.Count > 0 && _selectedItems.Count == 0 && AjaxFilterMenu.Categories.Selected != null && AjaxFilterMenu.Categories.Selected.Count > 0 && _categoryTreeItemModels != null && _categoryTreeItemModels.Count > 0)
                {
                    var treeList = _categoryTreeItemModels;
                    foreach (var selected in AjaxFilterMenu.Categories.Selected)
                    {
                        var cat = treeList.FirstOrDefault(x => x.Id == selected.Item.CategoryId);
                        if (cat != null)
                        {
                            _selectedItems.Add(new SelectedCategoryItem { Selected = true, Text = cat.N, Type = AjaxFilterParameterType.Category, Value = cat.Id.ToString() });
                            treeList = cat.List;
                        }
                    }
                    IsFromSlider = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

    }
}
