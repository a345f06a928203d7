namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// Prices of one cart line as the cart shows them: unit prices and the line subtotal.
    /// </summary>
    public class ItemCalculationModel
    {
        public bool HasSpecialPrice { get; set; }
        public bool IsSpecialPriceApplied { get; set; }
        public decimal RegularPrice { get; set; }
        public decimal SpecialPrice { get; set; }
        public decimal WeightPrice { get; set; }
        public decimal Subtotal { get; set; }
    }
}
