/*
 * Carries one image's display URL, full-size URL, title and alternate text.
 */
namespace QUARENEX.Mobiles.Models
{
    public class PictureModel
    {
        public string ImageUrl { get; set; }
        public string FullSizeImageUrl { get; set; }
        public string Title { get; set; }
        public string AlternateText { get; set; }
    }
}
