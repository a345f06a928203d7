/*
 * Keeps the app's recipe browsing state in one lazily created shared instance: the selected
 * category and recipe, the chef, the search query and the last loaded catalog. LoadRecipes,
 * GoBackOneLevel and SearchWithQuery change that state and end in UpdateData. UpdateData asks the
 * store client for recipes using the current fields, then rebuilds RecipeCatalog and raises
 * OnRecipesUpdated when the reply arrives. The events are raised from the task continuation, not
 * necessarily on the caller's thread.
 */
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Store;
using System;
using System.Linq;

namespace QUARENEX.Mobiles.Models
{
    public class RecipeProductCatalogViewModel
    {
        private static RecipeProductCatalogViewModel _instance;
        private RecipeCatalogViewModel _recipeCatalog;
        private readonly StoreClient _storeClient;
        public event EventHandler<RecipeCatalogViewModel> OnRecipesUpdated;
        public event EventHandler<int> OnRecipeChefFilterUpdated;


        public AjaxFilterItemHolder CategoryHolder;
        public AjaxFilterItemHolder ProductHolder;
        public bool disableEdit = true;
        /// <summary>
        /// -1 means no category is selected. LoadRecipes and GoBackOneLevel reset it to -1.
        /// </summary>
        public long CategoryId = -1;
        public long RecipeId =-1;
        public int ChefId = -1;
        public string RecipeSearchQuery;
        public int RecipesOrderBy = 0;
        public int PageIndex = 0;
        public int PageSize = 0;
        public string CategoryType;
        public bool EditOn = false;
        public string ViewParameters;
        public bool ShowUnpublished = false;
        public bool reset;


        /// <summary>
        /// Created on first read without locking; later reads return that same object.
        /// </summary>
        public static RecipeProductCatalogViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new RecipeProductCatalogViewModel();
                return _instance;
            }
        }

        public RecipeCatalogViewModel RecipeCatalog
        {
            get { return _recipeCatalog; }
            set { _recipeCatalog = value; }
        }

        public bool IsSearch
        {
            get
            {
                return RecipeSearchQuery != null;
            }
        }

        public RecipeProductCatalogViewModel()
        {
            _storeClient = StoreClient.Instance;
        }

        /// <summary>
        /// Both holders default to null, so a bare call clears the category and the recipe. Each
        /// holder's Parameter.Value1 becomes the id sent to the store.
        /// </summary>
        public void LoadRecipes(AjaxFilterItemHolder categoryHolder = null, AjaxFilterItemHolder productHolder = null)
        {
            CategoryHolder = categoryHolder;
            ProductHolder = productHolder;

            CategoryId = categoryHolder != null ? categoryHolder.Parameter.Value1 : -1;
            RecipeId = productHolder != null ? productHolder.Parameter.Value1 : -1;
            // The chef filter survives only while a category or recipe is chosen. For example,
            // SearchWithQuery calls this with no holders, so ChefId returns to -1.
            if (CategoryHolder == null && ProductHolder == null)
                ChefId = -1;
            UpdateData();
        }

        /// <summary>
        /// Clears the innermost selection first: the recipe if one is set, otherwise the category.
        /// With neither set, nothing is reloaded.
        /// </summary>
        public void GoBackOneLevel()
        {
            if (ProductHolder != null)
            {
                ProductHolder = null;
                RecipeId = -1;

                UpdateData();
            }
            else if (CategoryHolder != null)
            {
                CategoryHolder = null;
                CategoryId = -1;

                UpdateData();
            }
        }

        /// <summary>
        /// Returns false and skips the reload when the query is unchanged, including null to null.
        /// Otherwise it stores the query and reloads from the top level.
        /// </summary>
        public bool SearchWithQuery(string query)
        {
            if (RecipeSearchQuery == query)
                return false;

            RecipeSearchQuery = query;

            LoadRecipes();

            return true;
        }

        /// <summary>
        /// The state fields are read when this is called. The reply replaces RecipeCatalog only
        /// when it is non-null.
        /// </summary>
        public void UpdateData(bool shouldOnlyUpdateData = false)
        {
            _storeClient.GetRecipesAsync(disableEdit, CategoryId, RecipeId, ChefId, RecipeSearchQuery).ContinueWith(task =>
            {
                // task.Result rethrows if the store call failed, and in that case neither event is
                // raised.
                if (task.Result != null)
                {
                    _recipeCatalog = new RecipeCatalogViewModel(task.Result);
                    // The catalog constructor always sets Chefs, so every non-null reply clears
                    // the product filter and announces the chef count.
                    if (_recipeCatalog.Chefs != null)
                    {
                        ProductCatalogViewModel.Instance.ClearFilter();
                        OnRecipeChefFilterUpdated?.Invoke(null, _recipeCatalog.Chefs.Count);
                    }
                }
                // Also raised for a null reply, in which case it carries the previous catalog.
                OnRecipesUpdated?.Invoke(null, _recipeCatalog);
            });
        }
        /// <summary>
        /// Re-raises OnRecipesUpdated with the current catalog without fetching anything.
        /// </summary>
        public void RecipesUpdating()
        {
            OnRecipesUpdated?.Invoke(null, _recipeCatalog);
        }
        /// <summary>
        /// Drops the cached catalog, so a RecipesUpdating call before the next reply passes null.
        /// </summary>
        public void ClearFilter()
        {
            RecipeCatalog = null;
        }
    }
}
