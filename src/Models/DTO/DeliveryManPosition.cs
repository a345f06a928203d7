/*
 * Carries a position reading as three strings: latlng, time and error.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class DeliveryManPosition
    {
        public string latlng { get; set; }
        public string time { get; set; }
        public string error { get; set; }
    }
}
