namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// Defines tip amount data model
    /// </summary>
    public class TipAmountModel
    {
        /// <summary>
        /// Is Selected
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Is custom
        /// </summary>
        public bool IsCustom { get; set; }

        /// <summary>
        /// Tip mount
        /// </summary>
        public int TipAmount { get; set; }
    }
}
