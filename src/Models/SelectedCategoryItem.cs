/*
 * A selectable category entry tagged with its filter type, plus a list type for such entries.
 */
using System;
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models
{
    public class SelectedCategoryItem
    {
        public string Value { get; set; }
        public string Text { get; set; }
        public bool Selected { get; set; }
        public AjaxFilterParameterType Type { get; set; }
    }

    public class SelectedCategoryList : List<SelectedCategoryItem>
    {

        /// <summary>
        /// Takes any number of items; Add(a, b) appends both, in order.
        /// </summary>
        public void Add(params SelectedCategoryItem[] selectItems)
        {
            AddRange(selectItems);
        }

        /// <summary>
        /// Hides List's ToArray with a method that returns the same array copy.
        /// </summary>
        public new SelectedCategoryItem[] ToArray()
        {
            return base.ToArray();
        }
    }
}
