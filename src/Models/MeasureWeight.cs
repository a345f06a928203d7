namespace QUARENEX.Mobiles.Models
{
    public class MeasureWeight
    {
    }

    public class ProductSpecificationModel
    {
        public int SpecificationAttributeId { get; set; }
        public string SpecificationAttributeName { get; set; }
        public string SpecificationAttributeOption { get; set; }
    }
}
