/*
 * A plain option record for select lists, plus SelectList, a List of those that adds nothing.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models
{
    public class SelectListItem
    {
        public bool Disabled { get; set; }
        public string Group { get; set; }
        public bool Selected { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
    }

    public class SelectList : List<SelectListItem>
    {
    }


}
