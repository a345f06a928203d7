/*
 * Holds where a visitor is in the recipe catalog: the current category, recipe, chef or search,
 * the editing and unpublished flags, the attribute filters, the sort order and the paging. The
 * constructor sets the defaults that the callers rely on.
 */
using System.Collections.Generic;
using System.Linq;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class NavigationContext
    {
        /// <summary>
        /// Defaults are popularity descending, first page (index 0), 12 per page, and an empty
        /// filter list, so AttributeOptions works before any filter is added.
        /// </summary>
        public NavigationContext()
        {
            this.RecipesOrderBy = RecipesOrderBy.PopularityDesc;
            this.PageIndex = 0;
            this.PageSize = 12;
            this.Attributes = new List<IList<long>>();
        }

        public long? CategoryId { get; set; }

        public long? RecipeId { get; set; }

        public long? ChefId { get; set; }

        public string SearchString { get; set; }

        public string CategoryType { get; set; }
        
        public bool EditOn { get; set; }

        public bool ShowUnpublished { get; set; }

        public IList<IList<long>> Attributes { get; set; }

        /// <summary>
        /// Leaves out the first element of each inner list and flattens the rest into a new list on
        /// every read. Example: [[5,10,11],[7,20]] gives [10,11,20]. A null Attributes throws.
        /// </summary>
        public IList<long> AttributeOptions
        {
            get
            {
                return Attributes.SelectMany(a => a.Skip(1).Select(o => o)).ToList();
            }
        }

        public RecipesOrderBy RecipesOrderBy { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }
    }
}
