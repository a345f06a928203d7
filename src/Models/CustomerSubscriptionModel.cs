/*
 * Describes one subscription's state with plain properties. ExpireOn is a string, so its format is
 * whatever the filler supplies.
 */
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Models
{
    public class CustomerSubscriptionModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public bool HasSubscription { get; set; }
        public bool IsCanceled { get; set; }
        public string ExpireOn { get; set; }
        public CustomerNavigationModel NavigationModel { get; set; }
    }
}
