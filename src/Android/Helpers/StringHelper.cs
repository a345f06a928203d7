/*
 * String extensions for display: two overloads turn HTML into Android spanned text, StripHTML
 * turns HTML into plain text, and chunkFormatted splits a string into separated groups.
 */
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Android.Text;

namespace QUARENEX.Mobiles.Android.Helpers
{
    public static class StringHelper
    {
        public static ISpanned GetHtml(this string html)
        {
            return GetHtml(html, null, null);
        }

        public static ISpanned GetHtml(this string html, Html.IImageGetter imageGetter, Html.ITagHandler tagHandler)
        {
            // Null becomes an empty string. Legacy mode separates block-level elements with blank
            // lines.
            return Html.FromHtml(html ?? string.Empty, FromHtmlOptions.ModeLegacy, imageGetter, tagHandler);
        }

        /// <summary>
        /// Removes the tags and decodes the entities, e.g. "Milk&lt;br&gt;&amp;amp; Eggs" gives
        /// "Milk&amp; Eggs".
        /// </summary>
        public static string StripHTML(this string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }
            // Tags are removed before entities are decoded, so an encoded "&lt;b&gt;" survives as
            // a literal "<b>". The lazy .*? ends each match at the first '>' and does not cross
            // line breaks.
            return WebUtility.HtmlDecode(Regex.Replace(html, "<.*?>", string.Empty));
        }

        /// <summary>
        /// Puts the separator between groups of chunkSize characters: ("A1B2C3", " ", 3) gives
        /// "A1B 2C3".
        /// </summary>
        public static string chunkFormatted(string text, string separator, int chunkSize)
        {
            // Null or empty text, or a chunk size of zero or less, comes back unchanged.
            if (string.IsNullOrEmpty(text) || chunkSize <= 0)
            {
                return text;
            }

            var result = new StringBuilder();
            for (int i = 0; i < text.Length; i += chunkSize)
            {
                if (i > 0)
                {
                    result.Append(separator);
                }
                // The last group may be shorter: ("ABCDE", "-", 2) gives "AB-CD-E".
                result.Append(text.Substring(i, Math.Min(chunkSize, text.Length - i)));
            }
            return result.ToString();
        }
    }
}
