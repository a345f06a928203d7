/*
 * Carries one product specification as an attribute id, its name and the chosen option text.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
	public class ProductSpecificationModel
	{
		public int SpecificationAttributeId { get; set; }

		public string SpecificationAttributeName { get; set; }

		public string SpecificationAttributeOption { get; set; }
	}
}
