using System;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Android.Helpers
{
    public static class ImageHelper
    {
        /// <summary>
        /// Any path containing "http" is taken as absolute, as elsewhere in the app; other paths
        /// are joined to the image CDN, or to the API base URL when no CDN is set.
        /// </summary>
        public static string GetImageUrl(this string url)
        {
            if (string.IsNullOrEmpty(url) || url.Contains("http"))
            {
                return url;
            }

            string cdnUrl = WorkContext.Instance?.ImageCdnUrl;
            string baseUrl = string.IsNullOrEmpty(cdnUrl) ? ApiUrl.BaseUrl : cdnUrl;
            return baseUrl.TrimEnd('/') + "/" + url.TrimStart('/');
        }
    }
}
