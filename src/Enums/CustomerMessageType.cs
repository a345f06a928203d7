/*
 * Message channels with fixed values: App = 0, Sms = 1, Email = 2.
 */
namespace QUARENEX.Mobiles.Enums
{
    public enum CustomerMessageType
    {
        App = 0,
        Sms = 1,
        Email = 2
    }
}
