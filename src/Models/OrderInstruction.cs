/*
 * One order instruction option: type, title, value, display order, and enabled, selected and
 * red-background flags.
 */
using System;

namespace QUARENEX.Mobiles.Models
{
    public class OrderInstruction
    {
        public int Type { get; set; }
        public string Title { get; set; }
        public string Value { get; set; }
        public bool IsEnable { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsSelected { get; set; }
        public bool IsRedBackground { get; set; }
    }
}
