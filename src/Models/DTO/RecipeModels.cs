/*
 * Recipe data: a list entry with summary figures, the ingredients of a recipe's details in groups,
 * and an author's name, description and picture.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class RecipeListItemModel
    {
        /// <summary>
        /// Ids here are long, unlike the int ids of the other models.
        /// </summary>
        public long Id { get; set; }
        public string Title { get; set; }
        public int Servings { get; set; }
        public int CookingTimeInMinutes { get; set; }
        public int Popularity { get; set; }
        public string PictureUrl { get; set; }
        public string Description { get; set; }
    }

    public class RecipeDetailsModel
    {
        /// <summary>
        /// Ingredients nest two levels deep: groups, then each group's ingredients.
        /// </summary>
        public IList<RecipeIngredientGroupModel> Ingredients { get; set; }
    }

    public class RecipeIngredientGroupModel
    {
        public IList<RecipeIngredientModel> Ingredients { get; set; }
    }

    public class RecipeIngredientModel
    {
        public long Id { get; set; }
        public string IngredientName { get; set; }
    }

    public class RecipeAuthorDetailsModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string PictureUrl { get; set; }
    }
}
