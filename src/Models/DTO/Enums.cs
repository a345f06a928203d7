/*
 * Value sets used by the DTO models: sort orders, order and delivery statuses, priorities,
 * registration types, theme names, filter parameter kinds, date ranges and property lists, plus
 * string keys for navigation items. Most members carry explicit numbers, so changing one changes
 * what any stored or exchanged integer means.
 */
using System;

namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// Each sort key has an ascending value on a multiple of ten and a descending value five above
    /// it, for example CUSTOMER_ASC = 50 and CUSTOMER_DESC = 55.
    /// </summary>
    public enum OrderBy
    {
        ORDER_ID_ASC = 10,
        ORDER_ID_DESC = 15,
        SERVICE_AREA_ASC = 20,
        SERVICE_AREA_DESC = 25,
        DELIVER_ON_ASC = 30,
        DELIVER_ON_DESC = 35,
        DELIVERY_TIMESLOT_ASC = 40,
        DELIVERY_TIMESLOT_DESC = 45,
        CUSTOMER_ASC = 50,
        CUSTOMER_DESC = 55,
        ADDRESS_ASC = 60,
        ADDRESS_DESC = 65,
        BOXES_COUNT_ASC = 70,
        BOXES_COUNT_DESC = 75,
        CASES_COUNT_ASC = 80,
        CASES_COUNT_DESC= 85,
    }

    public enum OrderStatus
    {
        /// <summary>
        /// ANY = 0 sits beside the statuses, which are spaced by ten from PENDING = 10 to DELIVERED
        /// = 80.
        /// </summary>
        ANY = 0,

        /// <summary>
        /// Order is pending
        /// </summary>
        PENDING = 10,

        /// <summary>
        /// Order is being processed (used also for Credit Card orders awaiting for processing)
        /// </summary>
        PROCESSING = 20,

        /// <summary>
        /// Order is completed
        /// </summary>
        COMPLETE = 30,

        /// <summary>
        /// Order is cancelled
        /// </summary>
        CANCELLED = 40,

        /// <summary>
        /// Credit card order is processed
        /// </summary>
        PROCESSED = 50,

        /// <summary>
        /// Credit card order is charged
        /// </summary>
        CHARGED = 60,

        INTRANSIT = 70,
        DELIVERED = 80
    }

    public enum OrderPriority
    {
        NONE = 0,
        MEDIUM = 10,
        HIGH = 20
    }

    public enum DeliveryTripStatus
    {
        NEW = 0,
        LOADED = 10,
        INPROGRESS = 20,
        DONE = 30,
        CANCELLED = 40
    }

    /// <summary>
    /// Numerically, SELECTED = 5 lies between NEW and LOADED, and INPROGRESS = 40 is the highest
    /// value, above CANCELLED = 30.
    /// </summary>
    public enum Delivery_Status
    {
        NEW = 0,
        SELECTED = 5,
        LOADED = 10,
        DELIVERED = 20,
        CANCELLED = 30,
        INPROGRESS = 40
    }

    /// <summary>
    /// No member is 0, so the default value of this enum matches none of the names.
    /// </summary>
    public enum UserRegistrationType
    {
        Standard = 1,
        EmailValidation = 2,
        AdminApproval = 3,
        Disabled = 4,
        ZipCode = 5
    }

    /// <summary>
    /// Unknown = 0 is the default; the named themes run from 1 to 8.
    /// </summary>
    public enum StoreThemeNameType
    {
        Unknown = 0,
        Talrivik = 1,
        MelveLia = 2,
        SyvoRo = 3,
        TelneLin = 4,
        GalleRex = 5,
        EldaRix = 6,
        CytaVo = 7,
        DorvoLix = 8
    }

    /// <summary>
    /// Each key string is identical to its constant's name.
    /// </summary>
    public static class NavigationItemType
    {
        public const string SearchString = "SearchString";
        public const string CategoryId = "CategoryId";
        public const string RecipeId = "RecipeId";
        public const string ChefId = "ChefId";
        public const string Attributes = "Attributes";
    }

    public enum EAFParameterType
    {
        Url = -2,
        Search = -1,
        Category = 0,
        Brand = 1,
        PriceRange = 2,
        Attribute = 3,
        SpecificationAttribute = 4,
        Product = 5,
        Filter = 6,
        Store = 7,
        Recipe = 8,
        /// <summary>
        /// No explicit value, so it takes 9, one more than Recipe = 8. The numbers match
        /// AjaxFilterParameterType up to CircularOffer = 13.
        /// </summary>
        Ingredient,
        DeliMenu = 10,
        DeliMenuList = 11,
        Circular = 12,
        CircularOffer = 13
    }

    public enum processType
	{
		SPECIFYDATES= 0,
		TODAY = 1,
		TOMORROW = 2,
		YESTERDAY = 3,
		CURRENTWEEK = 4,
		LASTWEEK = 5
	}

    /// <summary>
    /// Ascending members take even values and descending ones odd, for example CategoryAsc = 2 and
    /// CategoryDesc = 3.
    /// </summary>
    public enum IngredientGridSortBy
    {
        IngredientAsc,
        IngredientDesc,
        CategoryAsc,
        CategoryDesc,
        KeywordAsc,
        KeywordDesc,
        CreatedOnAsc,
        CreatedOnDesc
    }

    public enum RecipeProperties
    {
        Title,
        Description,
        Servings,
        CookingTime,
        AuthorId,
        Instructions,
        IsActive
    }

    public enum CategoryProperties
    {
        Name,
        ParentId,
        IsActive
    }

    public enum ChefProperties
    {
        Name,
        DisplayName,
        SiteUrl,
        Description
    }

    /// <summary>
    /// Each sort field is followed by its descending form, so Servings = 6 and ServingsDesc = 7.
    /// </summary>
    public enum RecipesOrderBy
    {
        Id,
        IdDesc,
        Popularity,
        PopularityDesc,
        CookingTimeInMinutes,
        CookingTimeInMinutesDesc,
        Servings,
        ServingsDesc
    }

    /// <summary>
    /// Represents customer navigation enumeration
    /// </summary>
    public enum CustomerNavigationEnum
    {
        //Customer info
        Info,
        //Customer Addresses
        Addresses,
        //Customer Cards
        Cards,
        //Customer Orders
        Orders,
        //Back In Stock Subscriptions
        BackInStockSubscriptions,
        //Return requests
        ReturnRequests,
        //Customer Downloadable Products
        DownloadableProducts,
        //My point of points
        RewardPoints,
        //Change password
        ChangePassword,
        //Avatar
        Avatar,
        //Forum Subscriptions
        ForumSubscriptions
    }
}
