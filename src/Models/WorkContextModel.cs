/*
 * Carries a snapshot of store and session settings: the selected store, the customer, feature
 * switches, image CDN bases, carousel placements, the active subscription and the payment setup.
 * Every type here is a plain property bag with no logic, so unset members keep type defaults such
 * as false, 0 or null.
 */
using System;
using System.Collections.Generic;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Models
{
    /// <summary>
    /// Price, the dates and StoreId are non-nullable, so a missing value shows as 0 or
    /// DateTime.MinValue rather than null.
    /// </summary>
    public class ActiveSubscription
    {
        public string ImageUrl { get; set; }
        public string Name { get; set; }
        public int PeriodinMonths { get; set; }
        public decimal Price { get; set; }
        public bool isCanceled { get; set; }
        public int SubscriptionId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ExpiredOn { get; set; }
        public int StoreId { get; set; }
    }

    /// <summary>
    /// Holds the settings the payment form needs: frame and source addresses, a public-facing key,
    /// and the software and provider names.
    /// </summary>
    public class PaymentConfig
    {
        public string IFieldsFrameUrl { get; set; }
        public string IFieldsSourceUrl { get; set; }
        public string IFieldsPublicFacingKey { get; set; }
        public string SoftwareName { get; set; }
        public string SoftwareVersion { get; set; }
        public string ProviderName { get; set; }
    }

    public class WorkContextModel
    {
        /// <summary>
        /// This is a plain int, and nothing here ties it to an entry in Stores.
        /// </summary>
        public int SelectedStoreId { get; set; }
        public CustomerModel Customer { get; set; }
        public string SpecialRibbonUrl { get; set; }
        public List<StoreDTO> Stores { get; set; }
        public bool ShowPopupByDefault { get; set; }
        public string ThemeNameMobile { get; set; }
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
        public DateTime ServerUtc { get; set; }
        public string PopupInformation { get; set; }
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
        /// Nullable, unlike the other switches, so an unset value stays distinct from false.
        /// </summary>
        public bool? ShowShoppableRecipes { get; set; }
        public bool EnableCaseConversion { get; set; }
        public bool IsMetric { get; set; }
        public ActiveSubscription ActiveSubscription { get; set; }
        /// <summary>
        /// The carousel location values are plain strings; their format is left to whatever reads
        /// them.
        /// </summary>
        public string CarouselHomeLocations { get; set; }
        public string CarouselHome2Locations { get; set; }
        public string CarouselCategoriesListLocations { get; set; }
        public string CarouselProductsListLocations { get; set; }
        public string CarouselProductDetailsAfterSearchLocations { get; set; }
        public string CarouselProductDetailsLocations { get; set; }
        public PaymentConfig PaymentConfig { get; set; }
    }
}
