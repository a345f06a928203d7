using System;

namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// A delivery window of a day, in 24-hour hours and minutes.
    /// </summary>
    public class DeliveryTimeSlot
    {
        public int Id { get; set; }
        public int StartHr { get; set; }
        public int StartMin { get; set; }
        public int EndHr { get; set; }
        public int EndMin { get; set; }
    }

    public class DeliveryTimeSpan
    {
        public TimeSpan Span { get; set; }

        public DeliveryTimeSpan()
        {
        }

        public DeliveryTimeSpan(TimeSpan span)
        {
            Span = span;
        }
    }
}
