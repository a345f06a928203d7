/*
 * Data shapes for banner content returned by the store server. BannersModelDTO bundles a home
 * banner, a list of image banners, the banner group and a success flag, and SliderModel wraps one
 * of these. The slider view model reads imageBanners, the IsFrozen flag and the group's width and
 * height, and fills each banner's Holders and IsInternal itself after parsing its TargetHref.
 */
using System;
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class BannersModelDTO
    {
        public BannerHomeDTO bannerHome { get; set; }
        public IList<BannerDTO> imageBanners { get; set; }
        public BannerGroupDTO bannerGroup { get; set; }
        public Boolean Success { get; set; }

        /// <summary>
        /// The list starts empty, so a default-constructed instance has no null banner list until a
        /// caller assigns one.
        /// </summary>
        public BannersModelDTO()
        {
            imageBanners = new List<BannerDTO>();
        }
    }

    public class BannerGroupDTO
    {
        public int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual int Priority { get; set; }
        public virtual bool IsActive { get; set; }
        public virtual DateTime? StartDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
        public virtual int? MaxFileSizeKb { get; set; }
        /// <summary>
        /// The slider view model divides BannerHeight by BannerWith to get its aspect ratio, but
        /// only when both are above zero.
        /// </summary>
        public virtual float BannerWith{get;set;}
        public virtual float BannerHeight { get; set; }
    }


    public  class BannerDTO
    {
        public int Id { get; set; }
        public virtual string ImageUrl { get; set; }
        public virtual string TargetHref { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
        public virtual short Priority { get; set; }
        public virtual int AdvertiserId { get; set; }
        public virtual string AdvertiserName { get; set; }
        public virtual int? BannerGroupId { get; set; }
        public virtual bool? IsActive { get; set; }
        public virtual int? StoreId { get; set; }
        /// <summary>
        /// When any banner in a response has this set to true, the slider shows only the first such
        /// banner.
        /// </summary>
        public virtual bool? IsFrozen { get; set; }

        /// <summary>
        /// Not filled by the server: the slider sets it to true when the TargetHref parses into
        /// filter parameters.
        /// </summary>
        public bool IsInternal { get; set; }

        /// <summary>
        /// Built by the slider loader from the parsed TargetHref; it is reset to an empty list
        /// before each parse.
        /// </summary>
        public List<AjaxFilterItemHolder> Holders { get; set; }
    }

    public class BannerHomeDTO
    {
        public int Id { get; set; }
        public virtual int? BannerGroupId { get; set; }
        public virtual string Body { get; set; }
        public virtual int Priority { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
        public virtual bool? IsActive { get; set; }
        public virtual int StoreId { get; set; }
    }

    public class SliderModel
    {
        public BannersModelDTO model { get; set;}

    }

    public class BaseNopEntityModel
    {
        public virtual int Id { get; set; }
    }
}
