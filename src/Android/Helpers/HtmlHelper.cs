namespace QUARENEX.Mobiles.Android.Helpers
{
    public static class HtmlHelper
    {
        /// <summary>
        /// Wraps an HTML fragment in a page whose body uses the app's bundled font, as the contact
        /// page's font script does.
        /// </summary>
        public static string SurroundWithCustomFont(string html)
        {
            return "<html><head><style>@font-face { font-family: 'SpoofTrial'; src: url('file:///android_asset/SpoofTrial-Regular.otf'); } "
                + "body { font-family: 'SpoofTrial'; }</style></head><body>" + html + "</body></html>";
        }
    }
}
