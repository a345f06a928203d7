/*
 * One category row in a recipe catalog list. It has a name, title, subheader, optional parent and
 * picture, a type, a description, and the default, active and common flags.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class RecipeCategoryListItemModel
    {
        public string Name { get; set; }
        
        public string RecipeSubheader { get; set; }

        public string Title { get; set; }

        public long Id { get; set; }

        /// <summary>
        /// A null ParentId gives no parent category.
        /// </summary>
        public long? ParentId { get; set; }

        public long? PictureId { get; set; }

        public string PictureUrl { get; set; }

        public string CategoryType { get; set; }

        public string Description { get; set; }

        public bool IsDefault { get; set; }

        public bool IsActive { get; set; }

        public bool IsCommon { get; set; }
    }
}
