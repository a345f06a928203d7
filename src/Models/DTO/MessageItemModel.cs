/*
 * Carries one customer message: its text and type, its creation time both as a UTC DateTime and as
 * text, and a nullable manager id.
 */
using QUARENEX.Mobiles.Enums;
using System;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class MessageItemModel
    {
        public int? ManagerId { get; set; }
        public string Name { get; set; }
        public int CustomerId { get; set; }
        public CustomerMessageType Type { get; set; }
        public string Message { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public string CreatedOnText { get; set; }
    }
}
