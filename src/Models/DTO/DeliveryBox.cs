/*
 * Holds one box of a delivery: its number, driver id, location and time as strings, and a
 * delivered flag.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class DeliveryBox
    {
        public int Id { get; set; }
        public int DeliveryId { get; set; }
        public string BoxNumber { get; set; }
        public string DriverId { get; set; }
        public string GeoLocation { get; set; }
        public string DeliveryTime { get; set; }
        public bool IsDelivered { get; set; }
    }
}
