/*
 * Data shapes for a brand filter: each brand has an id, title, selection flag, count and link, and
 * a list holds them with a scroll size. sBrands adds a holder and item template pair and a
 * HasSelected flag.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class AFBrandModel
	{
		public int BrandId { get; set; }
		public string Title { get; set; }
		public bool IsSelected { get; set; }
		public int Count { get; set; }
		public string Url { get; set; }
	}

	public class AFBrandsListModel
	{
		public int ScrollItemsNumber { get; set; }
		public List<AFBrandModel> List { get; set; }
	}

	public class sBrands
	{
		public AFBrandsListModel Model { get; set; }
		public sBTemplates Templates { get; set; }
		public bool HasSelected { get; set; }

		/// <summary>
		/// Templates starts as an empty object, but Model stays null until it is assigned.
		/// </summary>
		public sBrands()
		{
			Templates = new sBTemplates();
		}
	}

	public class sBTemplates
	{
		public string holder { get; set; }
		public string item { get; set; }
	}
}
