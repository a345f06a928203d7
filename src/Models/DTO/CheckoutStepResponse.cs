namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// Reply of a one-page-checkout step: the next section with its model, or the result of
    /// placing the order (success and error are 1 or 0).
    /// </summary>
    public class CheckoutStepResponse
    {
        public string goto_section { get; set; }
        public UpdateSectionJsonModel update_section { get; set; }
        public int success { get; set; }
        public int error { get; set; }
        public string message { get; set; }
    }
}
