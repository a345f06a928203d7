/*
 * Holds an order-placed notice, the HTML for first-time customers, and the order count.
 */
namespace QUARENEX.Mobiles.Models
{
    public class OrderPlacedNoticeModel
    {
        public string OrderPlacedNotice { get; set; }
        public string FirstTimeCustomerHtml { get; set; }
        public int OrderCount { get; set; }
    }
}
