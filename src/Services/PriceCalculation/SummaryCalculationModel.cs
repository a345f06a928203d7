namespace QUARENEX.Mobiles.Services.PriceCalculation
{
    /// <summary>
    /// Cart totals as the cart screen shows them.
    /// </summary>
    public class SummaryCalculationModel
    {
        public decimal CartSubtotal { get; set; }
        public decimal MinSubtotal { get; set; }
        public bool isMoreSpecialsRequired { get; set; }
        public decimal MoreSpecialsRequired { get; set; }
    }
}
