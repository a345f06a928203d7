/*
 * Describes carousels sent by the server, where Data carries a JSON payload in string form and
 * PictureURLTemplate is a prefix for relative picture paths. The recipe view model reads only the
 * first Carousel of a CarouselSerializationModel and deserializes its Data. CarouselDTO pairs a
 * location name with string key/value data.
 */
using System;
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class Carousel
    {
        public string Title { get; set; }
        public string LocationName { get; set; }
        public string Data { get; set; }
        public string CarouselType { get; set; }
        
        public string DataType { get; set; }
        public bool AllowCache { get; set; }
        public string PictureURLTemplate { get; set; }
        public Object NavigateURLTemplate { get; set; }
        public Object TemplateCarouselHolder { get; set; }
        public Object TemplateCarouselItem { get; set; }
        public int DisplayItemsNumber { get; set; }
        public int LoadPagesNumber { get; set; }
        public int PreloadPagesNumber { get; set; }
        public int ScrollItemsNumber { get; set; }
    }

    public class CarouselSerializationModel
    {
        public List<Carousel> Carousels { get; set; }
    }

    public class CarouselDTO
    {
        public string locationName { get; set; }
        public Dictionary<string,string> data { get; set; }
    }
}
