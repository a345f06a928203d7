using Android.Content;
using Android.Graphics;
using Android.Util;
using AndroidX.Core.Content;

namespace QUARENEX.Mobiles.Android.Helpers
{
    public static class GraphicsHelper
    {
        /// <summary>
        /// Resolves a theme attribute to its colour; an id that is no attribute of the theme is
        /// read as a colour resource.
        /// </summary>
        public static Color GetThemeColor(Context context, int attributeOrColorId)
        {
            var typedValue = new TypedValue();
            if (context.Theme.ResolveAttribute(attributeOrColorId, typedValue, true))
            {
                return new Color(typedValue.Data);
            }
            return new Color(ContextCompat.GetColor(context, attributeOrColorId));
        }
    }
}
