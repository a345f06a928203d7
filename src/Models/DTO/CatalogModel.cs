/*
 * Collects everything one catalog page shows: category and recipe lists, breadcrumbs, navigation
 * menus, one recipe's details, a pager and a category editor. All values are set from outside, and
 * HasRecipes is derived from Recipes.
 */
using System.Collections.Generic;
using System.Linq;


namespace QUARENEX.Mobiles.Models.DTO
{
    public class CatalogModel
    {
        public IList<RecipeCategoryListItemModel> Categories { get; set; }

        public IList<RecipeListItemModel> Recipes { get; set; }

        public IList<NavigationItemModel> Breadcrumbs { get; set; }

        public RecipeDetailsModel RecipeDetails { get; set; }

        public NavigationMenuModel Navigation { get; set; }

        public PagerModel Pager { get; set; }
        
        public CategoryEditorModel CategoryEditor { get; set; }

        /// <summary>
        /// Enumerable.Any throws on a null source, so Recipes must be assigned before this is read.
        /// An empty list gives false.
        /// </summary>
        public bool HasRecipes
        {
            get
            {
                return this.Recipes.Any();
            }
        }

        public NavigationMenuModel Chefs { get; set; }

        public IList<NavigationMenuModel> Attributes { get; set; }
    }
}
