/*
 * Carries one level of a category tree for a filter screen: its parent's id, title and multiselect
 * setting, the breadcrumb trail, the child list with the selected subset, and display flags.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class AFCategoriesModel
	{
		public int parentCategoryId { get; set; }
		public int parentSuportMultiselect { get; set; }
		public string ParentCategoryTitle { get; set; }
		public IList<AFCategoryModel> BreadCrumbs { get; set; }

		public List<AFCategoryModel> Selected { get; set; }

		public List<AFCategoryModel> List { get; set; }
		public int ScrollItemsNumber { get; set; }

		public bool ShowImportedProductsCategory { get; set; }

		public bool IsSpecials { get; set; }
	}
}
