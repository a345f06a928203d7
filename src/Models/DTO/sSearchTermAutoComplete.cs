/*
 * Carries autocomplete results: matching products as objects and as JSON, a separately stored
 * product count, two image and link strings, and see-all text with its query.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class sSearchTermAutoComplete
	{
		public List<sPM> productsList { get; set; }
		public int productsCount { get; set; }
		public string productsJson { get; set; }

		public string TImgUrl { get; set; }
		public string TUrl { get; set; }

		public string SeeAllText { get; set; }
		public string SeeAllQuery { get; set; }
	}
}
