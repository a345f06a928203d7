/*
 * Pairs a chef filter parameter with its navigation item record and adds nothing to the base.
 */
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Models
{
  public class ChefItemHolder : AjaxFilterItemHolder<DTO.NavigationItemModel>
  {
    public ChefItemHolder(AjaxFilterParameterModel parameter, DTO.NavigationItemModel item) : base(parameter, item)
    {
    }
  }
}
