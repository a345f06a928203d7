/*
 * Links one image URL to a delivery through DeliveryId.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class DeliveryPicture
    {
        public int Id { get; set; }
        public int DeliveryId { get; set; }
        public string ImageUrl { get; set; }
    }
}
