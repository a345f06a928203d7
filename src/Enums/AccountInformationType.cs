/*
 * Seven account sections with explicit values, from CustomerInformation = 0 to StoreAccount = 6.
 */
namespace QUARENEX.Mobiles.Enums
{
    public enum AccountInformationType
    {
        CustomerInformation = 0,
        
        Addresses = 1,

        CreditDebitCards = 2,

        YourOrders = 3,

        ChangePassword = 4,

        ViewSubscription = 5,

        StoreAccount = 6
    }
}
