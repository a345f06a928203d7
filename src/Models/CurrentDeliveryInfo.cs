/*
 * Holds the delivery choices currently selected: delivery method type, service area id and address
 * id.
 */
using System;
namespace QUARENEX.Mobiles.Models
{
    public class CurrentDeliveryInfo
    {
        #region Public Properties

        //Type of selected delivery method
        public int SelectedDeliveryType { get; set; }

        public int SelectedServiceAreaId { get; set; }

        public int SelectedAddressId { get; set; }
        #endregion
    }
}
