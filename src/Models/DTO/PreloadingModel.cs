/*
 * Holds the recipe details for the previous and next recipes.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class PreloadingModel
    {
        public RecipeDetailsModel Previous { get; set; }

        public RecipeDetailsModel Next { get; set; }
    }
}
