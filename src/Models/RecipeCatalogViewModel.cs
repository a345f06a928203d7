/*
 * Turns a catalog result into bindable collections for a recipe screen: recipe products, recipe
 * categories, breadcrumbs, the navigation parent and items, and chefs. Each element is wrapped in
 * a holder together with an AjaxFilterParameterModel whose Value1 is that element's id, so the
 * parameter can be handed back when the element is chosen. Missing lists become empty collections.
 * Parent is the exception and stays null.
 */
using System;
using QUARENEX.Mobiles.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QUARENEX.Mobiles.Models
{
    public class RecipeCatalogViewModel : ViewModelBase
    {
        private ObservableCollection<RecipeProductItemHolder> _recipeProducts;
        private ObservableCollection<RecipeCategoryItemHolder> _recipeCategories;
        private ObservableCollection<AjaxFilterItemHolder> _chefs;

        public ObservableCollection<RecipeProductItemHolder> RecipeProducts
        {
            get { return _recipeProducts; }
            set { SetProperty(ref _recipeProducts, value); }
        }

        public ObservableCollection<RecipeCategoryItemHolder> RecipeCategories
        {
            get { return _recipeCategories; }
            set { SetProperty(ref _recipeCategories, value); }
        }
        public ObservableCollection<AjaxFilterItemHolder> Chefs
        {
            get { return _chefs; }
            set { SetProperty(ref _chefs, value); }
        }

        public IList<RecipeNavigationMenuCategoryItemHolder> BreadCrumbs { get; set; }
        public RecipeNavigationMenuCategoryItemHolder Parent { get; set; }
        public IList<RecipeNavigationMenuCategoryItemHolder> Items { get; set; }
        /// <summary>
        /// Computed on every read from the current products collection. Setting RecipeProducts
        /// raises a change only under that name, not this one.
        /// </summary>
        public bool HasRecipeProducts
        {
            get
            {
                return _recipeProducts.Any();
            }
        }

        /// <summary>
        /// Starts with empty products, categories, breadcrumbs and items. Parent and Chefs are left
        /// null here.
        /// </summary>
        public RecipeCatalogViewModel()
        {
            _recipeProducts = new ObservableCollection<RecipeProductItemHolder>();
            _recipeCategories = new ObservableCollection<RecipeCategoryItemHolder>();

            BreadCrumbs = new List<RecipeNavigationMenuCategoryItemHolder>();
            Items = new List<RecipeNavigationMenuCategoryItemHolder>();
        }

        /// <summary>
        /// Every holder's parameter uses the Recipe type except the chefs, which use Filter.
        /// </summary>
        public RecipeCatalogViewModel(DTO.CatalogModel result)
        {
            // Recipe ids are cast to int for Value1, and categoryId is fixed at 0.
            if (result.Recipes != null)
                _recipeProducts = new ObservableCollection<RecipeProductItemHolder>(
                    result.Recipes.Select(x => new RecipeProductItemHolder(new AjaxFilterParameterModel
                    {
                        Type = AjaxFilterParameterType.Recipe,
                        Value1 = (int)x.Id,
                        categoryId = 0
                    }, new RecipeProductViewModel(x))));
            else
                _recipeProducts = new ObservableCollection<RecipeProductItemHolder>();
            // A category with no ParentId gets categoryId 0; otherwise it gets its parent's id, so
            // ParentId 12 gives categoryId 12.
            if (result.Categories != null)
                _recipeCategories = new ObservableCollection<RecipeCategoryItemHolder>(
                    result.Categories.Select(x => new RecipeCategoryItemHolder(new AjaxFilterParameterModel
                    {
                        Type = AjaxFilterParameterType.Recipe,
                        Value1 = (int)x.Id,
                        categoryId = x.ParentId == null ? 0 : (int)x.ParentId
                    }, x)));
            else
                _recipeCategories = new ObservableCollection<RecipeCategoryItemHolder>();

            // Breadcrumb ids arrive as strings. A numeric id such as "42" becomes 42, and anything
            // int.TryParse rejects, including null, becomes 0.
            if (result.Breadcrumbs != null)
                BreadCrumbs = new List<RecipeNavigationMenuCategoryItemHolder>(result.Breadcrumbs.Select(x => new RecipeNavigationMenuCategoryItemHolder(
                    new AjaxFilterParameterModel
                    {
                        Type = AjaxFilterParameterType.Recipe,
                        Value1 = int.TryParse(x.Id, out int checkValueForParse) ? int.Parse(x.Id) : 0,
                        categoryId = 0
                    }, x)));
            else
                BreadCrumbs = new List<RecipeNavigationMenuCategoryItemHolder>();
            // Parent is assigned only when present; otherwise it keeps null. Its string id is
            // converted the same way as the breadcrumbs.
            if (result.Navigation.Parent != null)
                Parent =
                    new RecipeNavigationMenuCategoryItemHolder(
                        new AjaxFilterParameterModel
                        {
                            Type = AjaxFilterParameterType.Recipe,
                            Value1 = int.TryParse(result.Navigation.Parent.Id, out int checkValueForParse) ? int.Parse(result.Navigation.Parent.Id) : 0,
                            categoryId = 0
                        }, result.Navigation.Parent);
            // Navigation item ids use the same string-to-int rule, where an unparsable id gives 0.
            if (result.Navigation.Items != null)
                Items =
                    new List<RecipeNavigationMenuCategoryItemHolder>(result.Navigation.Items.Select(x=>new RecipeNavigationMenuCategoryItemHolder(
                        new AjaxFilterParameterModel
                        {
                            Type = AjaxFilterParameterType.Recipe,
                            Value1 = int.TryParse(x.Id, out int checkValueForParse) ? int.Parse(x.Id) : 0,
                            categoryId =0
                        }, x)));
            else
                Items = new List<RecipeNavigationMenuCategoryItemHolder>();


            // Chefs.Items is read only when result.Chefs exists. Chef ids follow the same
            // string-to-int rule, and a missing chef block gives an empty collection.
            if (result.Chefs != null)
                Chefs = new ObservableCollection<AjaxFilterItemHolder>(result.Chefs.Items.Select(x => new ChefItemHolder(
                    new AjaxFilterParameterModel
                    {
                        Type = AjaxFilterParameterType.Filter,
                        Value1 = int.TryParse(x.Id, out int checkValueForParse) ? int.Parse(x.Id) : 0,
                        categoryId = 0
                    }, x)));
            else
                Chefs = new ObservableCollection<AjaxFilterItemHolder>();


        }
    }
}
