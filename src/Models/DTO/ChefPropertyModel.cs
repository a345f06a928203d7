/*
 * Holds one property value for one chef, chosen by the ChefProperties enum.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class ChefPropertyModel
    {
        public long ChefId { get; set; }

        public ChefProperties Property { get; set; }

        public string Value { get; set; }
    }
}
