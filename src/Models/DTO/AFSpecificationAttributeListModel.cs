/*
 * Data shapes for a filter that has three levels: a list of specification attributes, each with a
 * list of options, and each option with a selection flag and a link.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class AFSpecificationAttributeListModel
	{
		public List<AFSpecificationAttributeModel> List { get; set; }
	}

	public class AFSpecificationAttributeModel
	{
		public int SpecificationAttributeId { get; set; }
		public string SpecificationAttributeName { get; set; }
		public List<AFSpecificationAttributeOptionModel> List { get; set; }
	}

	public class AFSpecificationAttributeOptionModel
	{
		public int SPAOptionId { get; set; }
		public string SPAOptionTitle { get; set; }
		public bool Selected { get; set; }
		public string Url { get; set; }
	}
}
