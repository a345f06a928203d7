using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// Defines Delivery Tips collection
    /// Model
    /// </summary>
    public class TipsModel
    {
        /// <summary>
        /// Display Personal Shopper Tips
        /// </summary>
        public bool DisplayPersonalShopperTips { get; set; }

        /// <summary>
        /// Display Driver Tip
        /// </summary>
        public bool DisplayDriverTips { get; set; }

        /// <summary>
        /// Personal Shopper Tip amounts
        /// </summary>
        public int[] PersonalShopperTipAmounts { get; set; }


        /// <summary>
        /// Personal shopper Tips
        /// </summary>
        public List<TipAmountModel> PersonalShopperTips { get; set; }

        /// <summary>
        /// Driver Tip amounts
        /// </summary>
        public int[] DriverTipAmounts { get; set; }

        /// <summary>
        /// Driver Tips
        /// </summary>
        public List<TipAmountModel> DriverTips { get; set; }
    }
}
