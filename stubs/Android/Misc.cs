// Stand-in for Android.Graphics, Android.Text, Android.Util, Android.Webkit, Android.Locations and the framework's Resource/Manifest of Mono.Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Device;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Color
        {
            public const int Transparent = 17170445;
        }
    }

    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(int r, int g, int b) : this(unchecked((int)0xFF000000) | (r & 255) << 16 | (g & 255) << 8 | (b & 255))
        {
        }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color White => new Color(-1);
        public static Color Transparent => new Color(0);

        public static implicit operator int(Color color) => color.argb;

        static readonly Dictionary<string, uint> names = new Dictionary<string, uint>
        {
            ["black"] = 0xFF000000, ["darkgray"] = 0xFF444444, ["gray"] = 0xFF888888, ["lightgray"] = 0xFFCCCCCC, ["white"] = 0xFFFFFFFF,
            ["red"] = 0xFFFF0000, ["green"] = 0xFF00FF00, ["blue"] = 0xFF0000FF, ["yellow"] = 0xFFFFFF00, ["cyan"] = 0xFF00FFFF,
            ["magenta"] = 0xFFFF00FF, ["aqua"] = 0xFF00FFFF, ["fuchsia"] = 0xFFFF00FF, ["darkgrey"] = 0xFF444444, ["grey"] = 0xFF888888,
            ["lightgrey"] = 0xFFCCCCCC, ["lime"] = 0xFF00FF00, ["maroon"] = 0xFF800000, ["navy"] = 0xFF000080, ["olive"] = 0xFF808000,
            ["purple"] = 0xFF800080, ["silver"] = 0xFFC0C0C0, ["teal"] = 0xFF008080
        };

        // Android accepts #RRGGBB, #AARRGGBB and a few colour names.
        public static Color ParseColor(string colorString)
        {
            var s = colorString ?? "";
            if (s.StartsWith("#") && (s.Length == 7 || s.Length == 9) && uint.TryParse(s.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out var v))
                return new Color(unchecked((int)(s.Length == 7 ? v | 0xFF000000 : v)));
            if (names.TryGetValue(s.ToLowerInvariant(), out var named))
                return new Color(unchecked((int)named));
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }

        public override string ToString() => "#" + argb.ToString("X8");
    }

    // Only the size of a bitmap is kept.
    public sealed class Bitmap : Java.Lang.Object
    {
        Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
                throw new Java.Lang.IllegalArgumentException("x + width must be <= bitmap.width() and y + height must be <= bitmap.height()");
            return new Bitmap(width, height);
        }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        UnderlineText = 8,
        StrikeThruText = 16
    }

    public sealed class Rect : Java.Lang.Object
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; } = new Rect();

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public void SetBounds(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);

        // Only the size is kept: PNG and GIF sizes are read from their headers.
        public static Drawable CreateFromStream(Stream @is, string srcName)
        {
            if (@is == null)
                return null;
            var head = new byte[32];
            int n = 0, r;
            while (n < head.Length && (r = @is.Read(head, n, head.Length - n)) > 0)
                n += r;
            // Only the first two signature bytes are checked here, while Android decodes the whole
            // image.
            if (n >= 24 && head[0] == 0x89 && head[1] == (byte)'P')
                return new ImageDrawable(head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19], head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23]);
            if (n >= 10 && head[0] == (byte)'G' && head[1] == (byte)'I')
                return new ImageDrawable(head[6] | head[7] << 8, head[8] | head[9] << 8);
            // Any non-empty stream that is not PNG or GIF still gives a drawable, with size -1;
            // Android returns null when the bytes can't be decoded as an image.
            return n > 0 ? new ImageDrawable(-1, -1) : null;
        }

        sealed class ImageDrawable : Drawable
        {
            readonly int width;
            readonly int height;

            public ImageDrawable(int width, int height)
            {
                this.width = width;
                this.height = height;
            }

            public override int IntrinsicWidth => width;

            public override int IntrinsicHeight => height;
        }
    }

    sealed class ResourceDrawable : Drawable
    {
        internal readonly int Id;

        public ResourceDrawable(int id)
        {
            Id = id;
        }
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public interface ISpannable : ISpanned
    {
    }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string text;

        public SpannableString(string source)
        {
            text = source ?? "";
        }

        public SpannableString(Java.Lang.ICharSequence source) : this(source?.ToString())
        {
        }

        public int Length() => text.Length;

        public override string ToString() => text;

        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => text.GetEnumerator();
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63
    }

    public class Html : Java.Lang.Object
    {
        public interface IImageGetter : Android.Runtime.IJavaObject
        {
            Drawable GetDrawable(string source);
        }

        public interface ITagHandler : Android.Runtime.IJavaObject
        {
        }

        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy, null, null);

        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source, flags, null, null);

        public static ISpanned FromHtml(string source, IImageGetter imageGetter, ITagHandler tagHandler) => FromHtml(source, FromHtmlOptions.ModeLegacy, imageGetter, tagHandler);

        // Text of the HTML: tags dropped, blocks and <br> as line breaks, entities decoded, each <img> asked of the image getter and shown as U+FFFC.
        public static ISpanned FromHtml(string source, FromHtmlOptions flags, IImageGetter imageGetter, ITagHandler tagHandler)
        {
            var html = Regex.Replace(source ?? "", @"<(script|style)\b.*?</\1\s*>|<!--.*?-->", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var text = new StringBuilder();
            foreach (Match m in Regex.Matches(html, @"<(/?)([a-zA-Z0-9]+)([^>]*)>|[^<]+|<"))
            {
                if (!m.Groups[2].Success)
                {
                    var t = WebUtility.HtmlDecode(Regex.Replace(m.Value, @"\s+", " "));
                    if (t.StartsWith(" ") && (text.Length == 0 || text[text.Length - 1] == ' ' || text[text.Length - 1] == '\n'))
                        t = t.TrimStart();
                    text.Append(t);
                    continue;
                }
                // Tags not listed below are dropped and tagHandler is never called; Android passes
                // unknown tags to the tag handler and keeps styles as spans, and the returned text
                // here has none.
                switch (m.Groups[2].Value.ToLowerInvariant())
                {
                    case "br":
                        text.Append('\n');
                        break;
                    case "p": case "div": case "li": case "ul": case "ol": case "tr": case "blockquote":
                    case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                        // This gives one line break per block whatever the flags; Android's legacy
                        // mode separates blocks with a blank line, and only compact mode uses a
                        // single break.
                        if (text.Length > 0 && text[text.Length - 1] != '\n')
                            text.Append('\n');
                        break;
                    case "img":
                        if (m.Groups[1].Value == "")
                        {
                            var src = Regex.Match(m.Groups[3].Value, @"src\s*=\s*(?:""([^""]*)""|'([^']*)'|(\S+))", RegexOptions.IgnoreCase);
                            // The drawable the getter returns is ignored; Android puts it into an
                            // image span, or uses a default image when it is null.
                            imageGetter?.GetDrawable(WebUtility.HtmlDecode(src.Groups[1].Value + src.Groups[2].Value + src.Groups[3].Value));
                            text.Append('\uFFFC');
                        }
                        break;
                }
            }
            return new SpannableString(Regex.Replace(text.ToString(), @" *\n *", "\n").Trim());
        }
    }

    public interface IInputFilter : Android.Runtime.IJavaObject
    {
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        public int Max { get; }
    }

    public class InputFilterAllCaps : Java.Lang.Object, IInputFilter
    {
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        NumberVariationPassword = 16
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
}

namespace Android.Text.Style
{
    sealed class NamespaceMarker
    {
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : Android.Runtime.IJavaObject
    {
    }

    public interface ITransformationMethod : Android.Runtime.IJavaObject
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }

    public class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static HideReturnsTransformationMethod Instance { get; } = new HideReturnsTransformationMethod();
    }
}

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions
    {
        WebUrls = 1,
        EmailAddresses = 2,
        PhoneNumbers = 4,
        MapAddresses = 8,
        All = 15
    }

    // Links are only drawn; it answers whether the text holds a web address, e-mail address or phone number.
    public class Linkify : Java.Lang.Object
    {
        /// <summary>
        /// The mask is ignored, so every kind is looked for, and no spans are added; Android looks
        /// only for the kinds set in mask and turns each match into a link span.
        /// </summary>
        public static bool AddLinks(ISpannable text, MatchOptions mask) => Regex.IsMatch(text?.ToString() ?? "", @"https?://|www\.|\S+@\S+\.\S+|\+?\d[\d\- ]{6,}\d");

        public static bool AddLinks(TextView text, MatchOptions mask) => AddLinks(new SpannableString(text.Text), mask);
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// The fields start at fixed values (density 2, 720 by 1280 pixels); a DisplayMetrics made
        /// with new on Android starts with zeros, and a real device's metrics come from its
        /// display.
        /// </summary>
        public float Density = 2;
        public float ScaledDensity = 2;
        public int WidthPixels = 720;
        public int HeightPixels = 1280;
    }

    public class TypedValue : Java.Lang.Object
    {
        public int Data;
    }

    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
        string GetAttributeValue(string namespaceURI, string name);
    }

    public sealed class Log
    {
        /// <summary>
        /// These write nothing and return 0; Android's Log methods write to the system log and
        /// return the number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg) => 0;

        public static int Info(string tag, string msg) => 0;

        public static int Error(string tag, string msg) => 0;
    }

    public class Patterns
    {
        public static Java.Util.Regex.Pattern EmailAddress { get; } = Java.Util.Regex.Pattern.Compile(
            @"[a-zA-Z0-9+._%\-]{1,256}@[a-zA-Z0-9][a-zA-Z0-9\-]{0,64}(\.[a-zA-Z0-9][a-zA-Z0-9\-]{0,25})+");
    }
}

namespace Android.Webkit
{
    public interface IWebResourceRequest : Android.Runtime.IJavaObject
    {
        Android.Net.Uri Url { get; }
        string Method { get; }
    }

    public abstract class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        internal sealed class Kept : WebSettings
        {
        }
    }

    public class WebView : AbsoluteLayout
    {
        WebViewClient client;

        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings.Kept();

        public string Url { get; private set; }

        internal string Data { get; private set; }

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        // Script URLs run in the page and leave it as it is; any other load finishes after the current callback.
        public void LoadUrl(string url)
        {
            // javascript: URLs are dropped here without running anything or calling the client;
            // Android evaluates the script in the current page.
            if (url != null && url.StartsWith("javascript:"))
                return;
            Load(url, null);
        }

        public void LoadData(string data, string mimeType, string encoding) => LoadDataWithBaseURL(null, data, mimeType, encoding, null);

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Load(baseUrl ?? "about:blank", data);

        void Load(string url, string data)
        {
            Url = url;
            Data = data;
            Phone.Post(() => client?.OnPageFinished(this, url));
        }

        // A link followed in the page: the client may take it over.
        internal void Navigate(string url)
        {
            if (client == null || !client.ShouldOverrideUrlLoading(this, new Request(url)))
                Load(url, null);
        }

        sealed class Request : Java.Lang.Object, IWebResourceRequest
        {
            public Request(string url)
            {
                Url = Android.Net.Uri.Parse(url);
            }

            public Android.Net.Uri Url { get; }

            public string Method => "GET";
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());

        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Speed { get; set; }
    }

    public class LocationChangedEventArgs : EventArgs
    {
        public LocationChangedEventArgs(Location location)
        {
            Location = location;
        }

        public Location Location { get; }
    }

    public interface ILocationListener : Android.Runtime.IJavaObject
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, [Android.Runtime.GeneratedEnum] Availability status, Android.OS.Bundle extras);
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    // The device has no GPS: the fixes come from the device's gps command.
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        internal static readonly LocationManager Instance = new LocationManager();
        readonly List<ILocationListener> listeners = new List<ILocationListener>();

        /// <summary>
        /// The provider, minTime and minDistance are ignored, and a listener added twice is called
        /// twice per fix; on Android a further request with the same listener replaces the earlier
        /// one.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener) => listeners.Add(listener);

        internal void Fix(Location location) => new List<ILocationListener>(listeners).ForEach(l => l.OnLocationChanged(location));
    }
}

namespace Android.Animation
{
    sealed class NamespaceMarker
    {
    }
}

namespace Android.Icu.Text
{
    sealed class NamespaceMarker
    {
    }
}

namespace Android.Provider
{
    sealed class NamespaceMarker
    {
    }
}

namespace Android.Service.Media
{
    sealed class NamespaceMarker
    {
    }
}

namespace Android.Support.V7.Widget
{
    sealed class NamespaceMarker
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    sealed class NamespaceMarker
    {
    }
}
