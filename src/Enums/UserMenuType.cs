/*
 * Fifteen user menu entries with explicit values, from LogIn = 0 to FAQ = 14, each one higher than
 * the last.
 */
namespace QUARENEX.Mobiles.Enums
{
    public enum UserMenuType
    {
        LogIn = 0,
        Register = 1,
        DeliveryMan = 2,
        MyAccount = 3,
        ExpressReorder = 4,
        DeliverOn = 5,
        SelectStore = 6,
        AboutUs = 7,
        ContactUs = 8,
        DeliveryInformation = 9,
        Kashrus = 10,
        Settings = 11,
        DeliMenu = 12,
        Circulars = 13,
        FAQ = 14
    }
}
