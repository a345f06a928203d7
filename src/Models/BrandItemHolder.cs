/*
 * Pairs a brand filter parameter with its brand record and adds nothing to the generic base.
 */
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Models
{
    public class BrandItemHolder : AjaxFilterItemHolder<DTO.AFBrandModel>
    {
        public BrandItemHolder(AjaxFilterParameterModel parameter, DTO.AFBrandModel item) : base(parameter, item)
        {
        }
    }
}
