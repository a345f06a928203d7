/*
 * A menu made of one parent item and its child items.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class NavigationMenuModel
    {
        public NavigationItemModel Parent { get; set; }

        public IList<NavigationItemModel> Items { get; set; }
    }
}
