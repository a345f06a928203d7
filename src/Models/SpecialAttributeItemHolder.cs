using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Models
{
    /// <summary>
    /// Specification option. Its parameter's Value1 is the option's SPAOptionId.
    /// </summary>
    public class SpecialAttributeItemHolder : AjaxFilterItemHolder<DTO.AFSpecificationAttributeOptionModel>
    {
        public SpecialAttributeItemHolder(AjaxFilterParameterModel parameter, DTO.AFSpecificationAttributeOptionModel item) : base(parameter, item)
        {
        }
    }
}
