/*
 * Five weights numbered implicitly from Light = 0 to ExtraBold = 4, in declaration order.
 */
using Android.Content;
using Android.Graphics;

namespace QUARENEX.Mobiles.Android.Helpers
{
    public enum FontWeight
    {
        Light,
        Regular,
        SemiBold,
        Bold,
        ExtraBold,
    }
}
