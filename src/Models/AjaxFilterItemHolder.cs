/*
 * Pairs a filter parameter with the item it selects, so lists of products, categories, menu
 * entries, recipes and ingredients can be handled the same way. The untyped holder stores the item
 * as object, and the generic subclass exposes it again as T by casting, so each small subclass
 * only has to fix T. ProductViewModel and RecipeProductViewModel wrap list-item data together with
 * a details model and loaded/busy flags. Assigning Details marks the model as loaded, and for
 * recipes it also rebuilds the ingredient holders. AjaxFilterHolders is a list of holders with
 * bulk-add and truncate helpers.
 */
using System;
using System.Collections. Generic;
using System.Linq;

namespace QUARENEX.Mobiles.Models
{
    public class AjaxFilterItemHolder
    {
        public AjaxFilterParameterModel Parameter { get; set; }
        public object Item { get; set; }
        public AjaxFilterItemHolder(AjaxFilterParameterModel parameter, object item)
        {
            Parameter = parameter;
            Item = item;
        }
    }

    public class AjaxFilterItemHolder<T> : AjaxFilterItemHolder
    {
        /// <summary>
        /// Hides the base Item rather than overriding it, so code that holds the base type sees
        /// object and code that holds the generic type sees T. Both read and write the same stored
        /// value.
        /// </summary>
        public new T Item
        {
            // The cast throws InvalidCastException if a non-T object was stored through the base
            // Item setter; for a reference type T, a null item reads back as null.
            get { return (T)base.Item; }
            set { base.Item = value; }
        }

        public AjaxFilterItemHolder(AjaxFilterParameterModel parameter, T item) : base(parameter, item)
        {
        }
    }

    public class AjaxFilterHolders : List<AjaxFilterItemHolder>
    {
        public AjaxFilterHolders()
        {
        }

        public AjaxFilterHolders(IEnumerable<AjaxFilterItemHolder> holders)
        {
            this.AddRange(holders);
        }
        /// <summary>
        /// Overload that takes several holders at once, as in Add(a, b, c); a call with one holder
        /// binds to List.Add instead, with the same result.
        /// </summary>
        public void Add(params AjaxFilterItemHolder[] holders)
        {
            this.AddRange(holders);
        }

        /// <summary>
        /// Removes every element from fromIndex to the end: with 5 items and fromIndex 2, range is
        /// 3 and indices 2, 3 and 4 are removed. fromIndex equal to Count removes nothing; a
        /// negative value or one above Count makes RemoveRange throw ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveAfter(int fromIndex)
        {
            int range = this.Count - fromIndex;
            this.RemoveRange(fromIndex, range);
        }
		
    }

    public class ProductViewModel : ViewModelBase
    {
        private bool _isDetailsLoaded;
        private ProductListItemModel _catalog;
        private ProductDetailsViewModel _details;
        public bool IsTriedAddBeforeSteps = false;

        public bool IsDetailsLoaded
        {
            get => _isDetailsLoaded;
            set
            {
                SetProperty(ref _isDetailsLoaded, value);
            }
        }

        public ProductViewModel(ProductListItemModel catalog, ProductDetailsViewModel details = null)
        {
            Catalog = catalog;
            // A null details argument is replaced by an empty ProductDetailsViewModel, so Details
            // is never null after construction.
            Details = details ?? new ProductDetailsViewModel();
            // The Details setter on the previous line has already set loaded to true and busy to
            // false, so these two lines run afterwards to put every new instance back into the
            // not-loaded, busy state, even when details were passed in.
            IsDetailsLoaded = false;
            IsBusy = true;
        }

        public ProductListItemModel Catalog
        {
            get => _catalog;
            set { SetProperty(ref _catalog, value); }
        }

        public ProductDetailsViewModel Details
        {
            get => _details;
            // Every assignment, including an empty placeholder, counts as loaded and ends the busy
            // state.
            set
            {
                SetProperty(ref _details, value);
                IsDetailsLoaded = true;
                IsBusy = false;
            }
        }
    }

    public class ProductItemHolder : AjaxFilterItemHolder<ProductViewModel>
    {
        public ProductItemHolder(AjaxFilterParameterModel parameter, ProductViewModel item) : base(parameter, item)
        {

        }
    }

    public class CategoryItemHolder : AjaxFilterItemHolder<CategoryListItemModel>
    {
        public CategoryItemHolder(AjaxFilterParameterModel parameter, CategoryListItemModel item) : base(parameter, item)
        {

        }
    }
    public class NavigationMenuCategoryItemHolder : AjaxFilterItemHolder<NavigationMenuCategoryModel>
    {
        public NavigationMenuCategoryItemHolder(AjaxFilterParameterModel parameter, NavigationMenuCategoryModel item) : base(parameter, item)
        {

        }
    }

    public class RecipeProductViewModel : ViewModelBase
    {
        private bool _isDetailsLoaded;
        private QUARENEX.Mobiles.Models.DTO.RecipeListItemModel _catalog;
        private QUARENEX.Mobiles.Models.DTO.RecipeDetailsModel _details;
        private IList<QUARENEX.Mobiles.Models.RecipeIngredientItemHolder> _ingredients;

        public bool IsDetailsLoaded
        {
            get => _isDetailsLoaded;
            set
            {
                SetProperty(ref _isDetailsLoaded, value);
            }
        }

        public RecipeProductViewModel(QUARENEX.Mobiles.Models.DTO.RecipeListItemModel catalog, QUARENEX.Mobiles.Models.DTO.RecipeDetailsModel details = null)
        {
            Catalog = catalog;
            Details = details ?? new QUARENEX.Mobiles.Models.DTO.RecipeDetailsModel();
            // The Details setter on the previous line has already filled _ingredients, so this
            // keeps that list; the new empty list is used only if the field were still null.
            Ingredients = _ingredients ?? new List<RecipeIngredientItemHolder>();
            IsDetailsLoaded = false;
            IsBusy = true;
        }

        public QUARENEX.Mobiles.Models.DTO.RecipeListItemModel Catalog
        {
            get => _catalog;
            set { SetProperty(ref _catalog, value); }
        }

        public QUARENEX.Mobiles.Models.DTO.RecipeDetailsModel Details
        {
            get => _details;
            set
            {
                SetProperty(ref _details, value);
                IsDetailsLoaded = true;
                IsBusy = false;

                // Only the first ingredient group is used. Each of its ingredients is wrapped with
                // a parameter of type Ingredient, Value1 set to the ingredient Id cast to int, and
                // category 0. A missing or empty group list gives an empty list rather than null.
                if (value.Ingredients != null && value.Ingredients.Count > 0)
                {
                    Ingredients = new List<RecipeIngredientItemHolder>(value.Ingredients[0].Ingredients.Select(x => {
                        return new RecipeIngredientItemHolder(new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Ingredient, Value1 = (int)x.Id, categoryId = 0 }, x);
                    }));
                }
                else
                {
                    Ingredients = new List<RecipeIngredientItemHolder>();
                }
            }
        }

        public IList<QUARENEX.Mobiles.Models.RecipeIngredientItemHolder> Ingredients
        {
            get => _ingredients;
            set
            {
                SetProperty(ref _ingredients, value);
            }
        }
    }

    public class RecipeProductItemHolder : AjaxFilterItemHolder<RecipeProductViewModel>
    {
        public RecipeProductItemHolder(AjaxFilterParameterModel parameter, RecipeProductViewModel item) : base(parameter, item)
        {

        }
    }


    public class RecipeCategoryItemHolder : AjaxFilterItemHolder<QUARENEX.Mobiles.Models.DTO.RecipeCategoryListItemModel>
    {
        public RecipeCategoryItemHolder(AjaxFilterParameterModel parameter, QUARENEX.Mobiles.Models.DTO.RecipeCategoryListItemModel item) : base(parameter, item)
        {

        }
    }

    public class RecipeNavigationMenuCategoryItemHolder : AjaxFilterItemHolder<QUARENEX.Mobiles.Models.DTO.NavigationItemModel>
    {
        public RecipeNavigationMenuCategoryItemHolder(AjaxFilterParameterModel parameter, QUARENEX.Mobiles.Models.DTO.NavigationItemModel item) : base(parameter, item)
        {

        }
    }
    public class DeLiNavigationMenuCategoryItemHolder : AjaxFilterItemHolder<QUARENEX.Mobiles.Models.DTO.NavigationItemModel>
    {
        public DeLiNavigationMenuCategoryItemHolder(AjaxFilterParameterModel parameter, QUARENEX.Mobiles.Models.DTO.NavigationItemModel item) : base(parameter, item)
        {

        }
    }

    public class RecipeIngredientItemHolder : AjaxFilterItemHolder<QUARENEX.Mobiles.Models.DTO.RecipeIngredientModel>
    {
        public RecipeIngredientItemHolder(AjaxFilterParameterModel parameter, QUARENEX.Mobiles.Models.DTO.RecipeIngredientModel item) : base(parameter, item)
        {

        }
    }

}
