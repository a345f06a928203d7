/*
 * Wraps one chef's author details in a single model.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class ChefModel
    {
        public RecipeAuthorDetailsModel Chef { get; set; }
    }
}
