/*
 * Wraps a category model with page flags and three template strings for rendering category lists.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
	public class sCategories
	{
		public AFCategoriesModel Model { get; set; }

		public bool IgnoreFilteringPreset { get; set; }

		public bool IsSearchPage { get; set; }

		public sCTemplates Templates { get; set; }

		/// <summary>
		/// Templates is created here so its strings can be assigned directly; Model stays null
		/// until it is set.
		/// </summary>
		public sCategories()
		{
			this.IgnoreFilteringPreset = false;
			this.Templates = new sCTemplates();
		}
	}

	public class sCTemplates
	{
		public string holder { get; set; }
		public string item { get; set; }
		public string bc_item { get; set; }

		public sCTemplates()
		{

		}
	}
}
