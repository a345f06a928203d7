/*
 * Two empty model classes with no members, state or behavior.
 */
namespace QUARENEX.Mobiles.Models
{
    public class MeasureWeight
    {
    }

    public class ProductSpecificationModel
    {
    }
}
