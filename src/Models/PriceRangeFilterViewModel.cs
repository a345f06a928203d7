/*
 * An empty view model that only inherits change notification and IsBusy.
 */
using QUARENEX.Mobiles.Models;


namespace QUARENEX.Mobiles.Models
{
    public class PriceRangeFilterViewModel : ViewModelBase
    {
    }
}
