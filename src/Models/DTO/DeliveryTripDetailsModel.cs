/*
 * Extends trip info with the trip's list of deliveries and works out read-only views from that
 * list each time they are read. The views are whether every address is valid, the status counts
 * and their text, the last finished delivery, and hours-and-minutes text for two durations in
 * milliseconds. OrdersSummaryStr builds on OrdersSummary. Every derived property reads Deliveries
 * directly, so Deliveries must not be null.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// OrdersSummary below fills these counts; nothing here requires Delivered, Skipped and
    /// InProgress to add up to Total.
    /// </summary>
    public class OrdersSummary
    {
        public int Total { get; set; }
        public int Delivered { get; set; }
        public int Skipped { get; set; }
        public int InProgress { get; set; }
    }

    public class DeliveryTripDetailsModel : DeliveryTripInfoModel
    {
        public List<DeliveryModel> Deliveries { get; set; }

        public bool IsAllAddressesValid
        {
            get
            {
                var deliveries = this.Deliveries;
                var result = true;
                // The loop stops at the first delivery whose AddressIsValid is false; an empty
                // list yields true.
                for (var i = 0; result && i < deliveries.Count; i++)
                {
                    result = result && deliveries[i].AddressIsValid;
                }
                return result;
            }
        }

        public OrdersSummary OrdersSummary
        {
            get
            {
                var deliveries = this.Deliveries;
                var delivered = 0;
                var skipped = 0;
                var inProgress = 0;
                for (int i = 0; i < deliveries.Count; i++)
                {
                    // Statuses other than the four listed count only toward Total. For example, 5
                    // deliveries with 2 DELIVERED, 1 CANCELLED, 1 LOADED and 1 with another status
                    // give Total 5, Delivered 2, Skipped 1 and InProgress 1.
                    switch(deliveries[i].StatusId)
                    {
                        case Delivery_Status.DELIVERED:
                            delivered++;
                            break;
                        case Delivery_Status.CANCELLED:
                            skipped++;
                            break;
                        case Delivery_Status.NEW:
                        case Delivery_Status.LOADED:
                            inProgress++;
                            break;
                    }
                }
                return new OrdersSummary
                {
                    Total = deliveries.Count,
                    Delivered = delivered,
                    Skipped = skipped,
                    InProgress = inProgress
                };
            }
        }

        public string OrdersSummaryStr
        {
            get
            {
                OrdersSummary os = this.OrdersSummary;
                var items = new List<string>();
                // Zero counts are left out, so that example reads "5 total, 2 delivered, 1
                // skipped, 1 in transit", and an empty trip gives an empty string.
                if(os.Total > 0)
                {
                    items.Add(string.Format("{0} total", os.Total));
                }
                if(os.Delivered > 0)
                {
                    items.Add(string.Format("{0} delivered", os.Delivered));
                }
                if(os.Skipped > 0)
                {
                    items.Add(string.Format("{0} skipped", os.Skipped));
                }
                if(os.InProgress > 0)
                {
                    items.Add(string.Format("{0} in transit", os.InProgress));
                }
                return string.Join(", ", items.ToArray());
            }
        }

        public int EstimatedDuration { get; set; }
        public int EstimatedReturn { get; set; }

        public string EstimatedDurationFormatted
        {
            get
            {
                // EstimatedDuration is read as milliseconds and any leftover seconds are dropped:
                // 5,400,000 gives hours 1 and minutes (5,400,000 - 3,600,000) / 60,000 = 30, so
                // the text is "1h 30min".
                double hours = System.Math.Floor(EstimatedDuration / (1000d * 60 * 60)),
                    minutes = System.Math.Floor((EstimatedDuration - (hours * (1000 * 60 * 60))) / (60 * 1000d));
                return string.Format("{0}h {1}min", hours, minutes);
            }
        }

        public string EstimatedReturnFormatted
        {
            get
            {
                // This is the same arithmetic as EstimatedDurationFormatted, applied to
                // EstimatedReturn.
                double hours = System.Math.Floor(EstimatedReturn / (1000d * 60 * 60)),
                    minutes = System.Math.Floor((EstimatedReturn - (hours * (1000 * 60 * 60))) / (60 * 1000d));
                return string.Format("{0}h {1}min", hours, minutes);
            }
        }

        public DeliveryModel LastDeliveredItem
        {
            get
            {
                var deliveries = this.Deliveries;
                DeliveryModel delivery = null;
                for (int i = 0; i < deliveries.Count; i++)
                {
                    // The loop keeps overwriting, so the result is the last finished delivery in
                    // list order, not in time order; it is null if no delivery is delivered or
                    // cancelled.
                    if (deliveries[i].IsDelivered || deliveries[i].IsCancelled)
                    {
                        delivery = deliveries[i];
                    }
                }
                return delivery;
            }
        }
    }
}
