using System.Text.RegularExpressions;

namespace QUARENEX.Mobiles.Helpers
{
    /// <summary>
    /// Fixed delivery texts and small text formatting helpers.
    /// </summary>
    public static class TextHelper
    {
        public static readonly string DeliverOnTitleDefault = "Deliver on: ";
        public static readonly string DeliverOnValueDefault = "Not specified";
        public static readonly string ShipOnTitle = "Ships on: ";
        public static readonly string ShipOnValue = "Shipped to your address";

        static readonly Regex ImageSizeSuffix = new Regex(@"_\d+(\.[A-Za-z0-9]+)$");

        /// <summary>
        /// Swaps the size suffix of a sized image name for 300, e.g. "p/12_100.jpg" becomes
        /// "p/12_300.jpg"; a name without a size suffix is returned as it is, null as "".
        /// </summary>
        public static string Get300SizeImage(this string imageUrl)
        {
            if (string.IsNullOrEmpty(imageUrl))
            {
                return string.Empty;
            }

            return ImageSizeSuffix.Replace(imageUrl, "_300$1");
        }

        /// <summary>
        /// "1 hour", "5 hours"; whole days read as days: 48 gives "2 days".
        /// </summary>
        public static string GetHourString(int hours)
        {
            if (hours >= 24 && hours % 24 == 0)
            {
                var days = hours / 24;
                return days == 1 ? "1 day" : $"{days} days";
            }

            return hours == 1 ? "1 hour" : $"{hours} hours";
        }
    }
}
