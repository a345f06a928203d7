/*
 * Sends the per-request context to the mobile client: the selected store and the list of stores,
 * the customer, feature toggles for each page section, image CDN bases, site lock state, the
 * server's UTC time, carousel locations, subscription and payment settings, and the theme. Most
 * members are plain values set by the code that builds the model. The theme pair is the exception.
 * Setting ThemeNameMobile also sets StoreThemeName, so callers should set the string and read the
 * enum.
 */
using System;
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class WorkContextModel
    {
        /// <summary>
        /// The backing store for ThemeNameMobile. It is kept as a separate field so that the setter
        /// can store the raw text and also derive StoreThemeName from it.
        /// </summary>
        private string _ThemeNameMobile;

        public int SelectedStoreId { get; set; }

        public CustomerModel Customer { get; set; }

        public string SpecialRibbonUrl { get; set; }

        /// <summary>
        /// The constructor starts this as an empty list, so code can add to it at once.
        /// </summary>
        public List<StoreDTO> Stores { get; set; }

        public bool ShowPopupByDefault { get; set; }
        public bool ShowPassover { get; set; }
        public bool ShowKashrus { get; set; }
        public bool ShowFaq { get; set; }
        public bool ShowRecipes { get; set; }
        public bool ScanBoxes { get; set; }
        public bool AllowSpecialsAlways { get; set; }
        public bool AllowCaseSpecialsAlways { get; set; }
        public string ImageCdnUrl { get; set; }
        public string RecipesImageCdnUrl { get; set; }
        public string CancelllationPolicyMessage { get; set; }
        public List<string> UserRoles { get; set; }
        /// <summary>
        /// The server's UTC clock when the model was built, which lets the client compare its own
        /// time against it.
        /// </summary>
        public DateTime ServerUtc { get; set; }
        public string PopupInformation { get; set; }

        /// <summary>
        /// When true, LockMessage holds the text for a locked site.
        /// </summary>
        public bool IsSiteLock { get; set; }
        public string LockMessage { get; set; }

        public bool DisplayOutOfStock { get; set; }
        public bool DisplayStockQtyLeft { get; set; }

        public bool ShowDeliMenu { get; set; }
        public bool ShowCircular { get; set; }
        public bool ShowBestSeller { get; set; }

        public bool ShowSlider { get; set; }

        public bool ShowAboutUs { get; set; }

        /// <summary>
        /// Nullable, so null is a third state that differs from an explicit true or false.
        /// </summary>
        public bool? ShowShoppableRecipes { get; set; }

        public bool EnableCaseConversion { get; set; }

        public bool IsMetric { get; set; }

        public ActiveSubscription ActiveSubscription { get; set; }

        /// <summary>
        /// Carousel for Home page locations.
        /// </summary>
        public string CarouselHomeLocations { get; set; }

        /// <summary>
        /// Carousel for Home2 page locations.
        /// </summary>
        public string CarouselHome2Locations { get; set; }

        /// <summary>
        /// Carousel for Categories list page locations.
        /// </summary>
        public string CarouselCategoriesListLocations { get; set; }

        /// <summary>
        /// Carousel for Products list page locations.
        /// </summary>
        public string CarouselProductsListLocations { get; set; }

        /// <summary>
        /// Carousel for product details after search page locations.
        /// </summary>
        public string CarouselProductDetailsAfterSearchLocations { get; set; }

        /// <summary>
        /// Carousel for product details page locations.
        /// </summary>
        public string CarouselProductDetailsLocations { get; set; }

        /// <summary>
        /// The getter returns the stored text as it was given, and the setter also updates
        /// StoreThemeName.
        /// </summary>
        public string ThemeNameMobile
        {
            get
            {
                return _ThemeNameMobile;
            }

            set
            {
                _ThemeNameMobile = value;

                // The match is exact and case-sensitive, and it covers eight names, each mapped to
                // the enum member with the same name. Anything else, including null or a name in
                // different case, gives Unknown. Example: "SyvoRo.Mobile" gives SyvoRo, while
                // "syvoro.mobile" gives Unknown.
                switch (value)
                {
                    case "Talrivik.Mobile":
                        StoreThemeName = StoreThemeNameType.Talrivik;
                        break;

                    case "MelveLia.Mobile":
                        StoreThemeName = StoreThemeNameType.MelveLia;
                        break;

                    case "SyvoRo.Mobile":
                        StoreThemeName = StoreThemeNameType.SyvoRo;
                        break;

                    case "TelneLin.Mobile":
                        StoreThemeName = StoreThemeNameType.TelneLin;
                        break;

                    case "GalleRex.Mobile":
                        StoreThemeName = StoreThemeNameType.GalleRex;
                        break;

                    case "EldaRix.Mobile":
                        StoreThemeName = StoreThemeNameType.EldaRix;
                        break;

                    case "CytaVo.Mobile":
                        StoreThemeName = StoreThemeNameType.CytaVo;
                        break;

                    case "DorvoLix.Mobile":
                        StoreThemeName = StoreThemeNameType.DorvoLix;
                        break;

                    default:
                        StoreThemeName = StoreThemeNameType.Unknown;
                        break;
                }
            }
        }

        /// <summary>
        /// It has a public setter of its own, so writing it directly can leave it out of step with
        /// ThemeNameMobile. A later set of ThemeNameMobile overwrites it.
        /// </summary>
        public StoreThemeNameType StoreThemeName { get; set; }

        public PaymentConfig PaymentConfig { get; set; }

        public WorkContextModel()
        {
            Stores = new List<StoreDTO>();
        }
    }
}
