/*
 * Filter view model for specification attributes. It pairs the attribute list with three templates
 * (holder, container and item) and a HasSelected flag.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
	public class sSpAttrTemplates
	{
		public string holder { get; set; }
		public string container { get; set; }
		public string item { get; set; }
	}

	public class sSpAttr
	{
		public AFSpecificationAttributeListModel Model { get; set; }
		public sSpAttrTemplates Templates { get; set; }
		public bool HasSelected { get; set; }

		/// <summary>
		/// Templates starts as an empty object, but Model is null until it is assigned.
		/// </summary>
		public sSpAttr()
		{
			Templates = new sSpAttrTemplates();
		}
	}
}
