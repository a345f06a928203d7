/*
 * Holds the paging, search, sort and filter state of an ingredient grid, together with the rows of
 * the current page.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class IngredientGridModel
    {
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
        public bool ShowMissingMode { get; set; }
        public string SearchTerm { get; set; }
        public int TotalPages { get; set; }
        public IngredientGridSortBy SortBy { get; set; }
        public IList<IngredientModel> Items { get; set; }
        /// <summary>
        /// When null, there is no created-days-ago filter value. A number gives the count of days.
        /// </summary>
        public int? CreatedDaysAgo { get; set; }
        public bool ShowEmptySearchResults { get; set; }
        public bool ForceReload { get; set; }
    }
}
