/*
 * Holds one property value for one recipe, chosen by the RecipeProperties enum.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class RecipePropertyModel
    {
        public long RecipeId { get; set; }

        public RecipeProperties Property { get; set; }

        public string Value { get; set; }
    }
}
