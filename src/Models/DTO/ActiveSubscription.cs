using System;

namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// ACtive subscription
    /// </summary>
    public class ActiveSubscription
    {
        /// <summary>
        /// ImageUrl
        /// </summary>
        public string ImageUrl { get; set; }

        /// <summary>
        /// Name of a subscription
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Month lenght of a subscription
        /// </summary>
        public int PeriodinMonths { get; set; }

        /// <summary>
        /// Price of a subscription
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// IsCaneled
        /// </summary>
        public bool isCanceled { get; set; }

        /// <summary>
        /// Subscription's Id
        /// </summary>
        public int SubscriptionId { get; set; }

        /// <summary>
        /// CreatedOn
        /// </summary>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// ExpiredOn
        /// </summary>
        public DateTime ExpiredOn { get; set; }

        /// <summary>
        /// StoreId
        /// </summary>
        public int StoreId { get; set; }
    }
}
