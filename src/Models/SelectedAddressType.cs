/*
 * Pairs a DTO AddressType with the id of the selected address.
 */
using QUARENEX.Mobiles.Models.DTO;
namespace QUARENEX.Mobiles.Models
{
    public class SelectedAddressType
    {
        #region Properties

        public AddressType AddressType { get; set; }
        public int AddressId { get; set; }
        #endregion
    }
}
