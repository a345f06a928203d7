/*
 * Describes subscription plans and a choice among them. Subscription holds one plan's data.
 * SelectSubscriptionModel lists SubscriptionModel entries, each pairing a plan with a display
 * name, a selected flag and string parts.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models
{
    public class Subscription
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        /// <summary>
        /// Price, StoreId and IncludeSubscriptionId are nullable, so an absent value reads as null,
        /// not 0.
        /// </summary>
        public virtual decimal? Price { get; set; }
        public virtual string SummaryTemplate { get; set; }
        public virtual int PeriodinMonths { get; set; }
        public virtual int? StoreId { get; set; }
        public virtual int? IncludeSubscriptionId { get; set; }
        public virtual string SummaryTemplateMobile { get; set; }
        public virtual int ProgramStatus { get; set; }
        public virtual string ImageUrl { get; set; }
        public virtual string popupContent { get; set; }
    }

    public class SelectSubscriptionModel
    {
        public virtual int Id { get; set; }
        public bool IsEnabled { get; set; }
        public bool RequiredRenewal { get; set; }
        public List<SubscriptionModel> Items { get; set; }

        /// <summary>
        /// Items starts empty, so entries can be added without a null check.
        /// </summary>
        public SelectSubscriptionModel()
        {
            Items = new List<SubscriptionModel>();
        }

        public class SubscriptionModel
        {
            public Subscription Subscription { get; set; }
            public string Name { get; set; }
            public bool IsSelected { get; set; }
            public List<string> parts { get; set; }
        }
    }
}
