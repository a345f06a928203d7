/*
 * Holds the brand's resource ids and flags as read-only properties, fixed when the single instance
 * is built. Screens read them through Instance, which builds that instance on first access if Init
 * has not run. Init replaces the instance, but every value comes from a constant initialiser, so
 * the new instance holds the same values. Nested classes group the values by the screen area that
 * uses them.
 */
using System;
using Android.Content;

namespace QUARENEX.Mobiles.Android.Custom
{
    /// <summary>
    /// The brand's theme: which resources the screens use and which optional blocks they show.
    /// </summary>
    public class CustomThemes
    {
        private static CustomThemes _instance;

        public static CustomThemes Instance
        {
            get
            {
                if (_instance == null)
                {
                    Init();
                }
                return _instance;
            }
        }

        public static void Init()
        {
            _instance = new CustomThemes();
        }

        public int PlaceHolder { get; } = Resource.Drawable.placeholder;
        public bool ShowSubscriptions { get; } = true;
        public LoginIconsTheme LoginIcons { get; } = new LoginIconsTheme();
        public BannersTheme Banners { get; } = new BannersTheme();
        public HeaderTheme Header { get; } = new HeaderTheme();
        public StringsTheme Strings { get; } = new StringsTheme();
        public MenuIconsTheme MenuIcons { get; } = new MenuIconsTheme();

        public class LoginIconsTheme
        {
            public int LoginEmailIcon { get; } = Resource.Drawable.login_email_icon;
            public int LoginPasswordIcon { get; } = Resource.Drawable.login_password_icon;
            public int LoginBackButton { get; } = Resource.Drawable.login_back_button;
            public int LoginLogo { get; } = Resource.Drawable.login_logo;
            /// <summary>
            /// The login button takes the theme's loginButtonColor.
            /// </summary>
            public bool LoginButtonCustomColor { get; } = true;
        }

        public class BannersTheme
        {
            public string BannersGroup { get; } = "mobileBanners";
            public bool IsActive { get; } = true;

            /// <summary>
            /// In pixels, one grid tile square: with 2 columns on a 1080 px wide screen, 540.
            /// </summary>
            public int BannersHeight(Context context, int gridColumns)
            {
                // Integer division truncates: 1000 px over 3 columns gives 333. A gridColumns of 0
                // throws DivideByZeroException.
                return context.Resources.DisplayMetrics.WidthPixels / gridColumns;
            }
        }

        public class HeaderTheme
        {
            /// <summary>
            /// This is an attribute id, not a colour, so it has to be resolved against the current
            /// theme before use.
            /// </summary>
            public int SelectedParametersColor { get; } = Resource.Attribute.selectedParametersColor;
        }

        public class StringsTheme
        {
            public int ContactDescr { get; } = Resource.String.contact_us_description;
            public int DeliverDescr { get; } = Resource.String.deliver_on_description;
        }

        public class MenuIconsTheme
        {
            /// <summary>
            /// This is a colour resource id, not a colour value; it must be resolved through the
            /// context's resources.
            /// </summary>
            public int LeftMenuDivider { get; } = Resource.Color.left_menu_divider;
        }
    }
}
