using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// The items that a list of filter parameters names, as the server resolves them.
    /// </summary>
    public class AFParramsModel
    {
        public List<AFCategoryModel> Categories { get; set; }
        public List<AFBrandModel> Brands { get; set; }
        public List<AFSpecificationAttributeOptionModel> SpecificationAttributeOptions { get; set; }
    }
}
