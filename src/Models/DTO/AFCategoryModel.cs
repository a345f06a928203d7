/*
 * Holds one category entry with its ids, title, link, parent, and selection and visibility flags,
 * and renders every field into a one-line text form.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
	public class AFCategoryModel
	{
		public int Id { get; set; }
		public int CategoryId { get; set; }
		public string Title { get; set; }
		public bool IsSelected { get; set; }

		public string Url { get; set; }

		public bool HasSubCategories { get; set; }

		public string SeName { get; set; }
		public int ParentCategoryId { get; set; }

		public bool VisibleForAdmininstratorsOnly { get; set; }

		/// <summary>
		/// Built from Title alone; the stored SeName property is not read here.
		/// </summary>
		public string GetSeName()
		{
			return this.Title;
		}

		public override string ToString()
		{
			// Doubled braces are literal braces in string.Format, so the text starts with { and
			// ends with }.
			return string.Format("{{Id:{0}, CategoryId:{1}, Title:{2}, IsSelected:{3}, Url:{4}, HasSubCategories:{5}, SeName:{6}, ParentCategoryId:{7}, VisibleForAdministratorsOnly:{8} }}",
				this.Id,
				this.CategoryId,
				this.Title,
				this.IsSelected,
				this.Url,
				this.HasSubCategories,
				this.SeName,
				this.ParentCategoryId,
				this.VisibleForAdmininstratorsOnly);
		}
	}
}
