namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// Card form: the entered card fields, the lists the form offers, and the tokens of a
    /// tokenised card.
    /// </summary>
    public class PaymentInfoModel
    {
        public string CardholderName { get; set; }
        public string CardNumber { get; set; }
        public string CardCode { get; set; }
        public string CreditCardType { get; set; }
        public string ExpireMonth { get; set; }
        public string ExpireYear { get; set; }
        public string CreditCardNumberToken { get; set; }
        public string CvvToken { get; set; }
        public SelectList CreditCardTypes { get; set; }
        public SelectList ExpireMonths { get; set; }
        public SelectList ExpireYears { get; set; }

        public PaymentInfoModel()
        {
            CreditCardTypes = new SelectList();
            ExpireMonths = new SelectList();
            ExpireYears = new SelectList();
        }
    }

    public class ProcessPaymentRequest
    {
        public string CreditCardName { get; set; }
        public string CreditCardNumber { get; set; }
        public string CreditCardCvv2 { get; set; }
        public string CreditCardType { get; set; }
        public int CreditCardExpireMonth { get; set; }
        public int CreditCardExpireYear { get; set; }
    }

    /// <summary>
    /// Payment step: a new card with its billing address, or a saved card and address by id.
    /// </summary>
    public class CheckoutPaymentModel
    {
        public AddressModel AddressModel { get; set; }
        public ProcessPaymentRequest PaymentInfo { get; set; }
        public int billingAddressId { get; set; }
        public int creditCardId { get; set; }
    }
}
