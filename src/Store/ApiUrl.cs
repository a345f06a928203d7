/*
 * Holds the server address choice and the fixed relative endpoint paths that the mobile store
 * client calls. BaseUrl is worked out on every read from the settings kept in LocalStorage. When
 * the user picked a custom server, it is the custom server URL. Otherwise it is the theme's
 * ServerUrl followed by either a saved backend port or the theme default port. The route strings
 * carry no host; Resource on QUARENEXRestClientRequest joins such a relative path onto its base
 * URL after dropping one leading slash. A few members are plain keys, display text or page paths
 * rather than API routes.
 */
namespace QUARENEX.Mobiles.Store
{
    /// <summary>
    /// Static only, so every reader shares one set of values; ServerUrl is the one field that is
    /// not readonly and can be reassigned at run time.
    /// </summary>
    public static class ApiUrl
    {
        /// <summary>
        /// Computed anew on every read, so a change to the server type, custom URL or port in
        /// LocalStorage takes effect on the next request built from it. Nothing here appends a
        /// trailing slash; the request constructor adds one when it is missing.
        /// </summary>
        public static string BaseUrl
        {
            get
            {
                // In Custom mode the stored URL is returned unchanged, and that is the empty
                // string when none was saved, because LocalStorage turns null into ''.
                if (LocalStorage.Instance.ServerType == ServerType.Custom)
                {
                    return LocalStorage.Instance.CustomServerUrl;
                }
                else
                {
                    // The port text is appended directly with no separator. Whatever character
                    // divides host and port therefore has to be part of ServerUrl or of the saved
                    // port string.
                    if (!string.IsNullOrEmpty(LocalStorage.Instance.ServerBackendPort))
                    {
                        // A saved port is used in place of the theme default, which stays as it
                        // is, so a cleared port falls back to the default.
                        return ServerUrl + LocalStorage.Instance.ServerBackendPort;
                    }
                    // Used for every server type other than Custom when no port is saved.
                    // ServerType is not consulted beyond the Custom check, so all non-custom
                    // values resolve to the same address.
                    return ServerUrl + StoreTheme.DefaultBackendPort;
                }
            }
        }

        /// <summary>
        /// An absolute address, unlike the relative routes below; BaseUrl never refers to it.
        /// </summary>
        public readonly static string CloudUrl = "http://shopserver.example/";
        /// <summary>
        /// Read from the theme once, when the class is first used. Assigning it later changes what
        /// BaseUrl returns for every non-custom server type.
        /// </summary>
        public static string ServerUrl = StoreTheme.ServerUrl;
        /// <summary>
        /// The only route here with a leading slash; Resource strips it, so it resolves exactly as
        /// 'token' would.
        /// </summary>
        internal static string TokenUrl = "/token";
        /// <summary>
        /// Each route is controller/action with no leading slash and no query string. Query or form
        /// values are added separately through the request's parameter methods.
        /// </summary>
        public readonly static string DeliMenu_MenuListJSON = "DeliMenu/MenuListJSON";
        public readonly static string DeliMenu_GetDeliMenuJSON = "Delimenu/GetDeliMenuJSON";
        public readonly static string Circular_Getcircularviewjson = "circular/getcircularviewjson";
        public readonly static string FaqService_GetFaqModel = "faqservice/getfaqmodel";
        public readonly static string CarouselData_ByLocations = "CarouselData/ByLocations";
        public readonly static string OrderMessages_GetOrderMessages = "ordermessages/getordermessages";
        public readonly static string OrderMessages_SendMessageFromApp = "ordermessages/sendmessagefromapp";
        /// <summary>
        /// Routes are sent exactly as written, including their letter case.
        /// </summary>
        public readonly static string Checkout_GetTipModelJson = "checkout/gettipmodeljson";

        public readonly static string Checkout_GetOrderInstructionsJSON = "Checkout/GetOrderInstructionsJSON";

        /// <summary>
        /// Catalog filtering routes that share one controller prefix; they join onto BaseUrl like
        /// every other route.
        /// </summary>
        public readonly static string AjaxFilter_CategoryTreeJSON = "AjaxFilter/GetCategoryTreeJSON";
        public readonly static string AjaxFilter_CategoriesJSON = "AjaxFilter/CategoriesJSON";
        public readonly static string AjaxFilter_BrandsJSON = "AjaxFilter/BrandsJSON";
        public readonly static string AjaxFilter_PriceRangesJSON = "AjaxFilter/PriceRangesJSON";
        public readonly static string AjaxFilter_SpecificationAttributesJSON = "AjaxFilter/SpecificationAttributesJSON";
        public readonly static string AjaxFilter_JsonProductsList = "AjaxFilter/JsonProductsList";
        public readonly static string AjaxFilter_JsonProductDetails = "AjaxFilter/ProductDetailsJSON";
        public readonly static string AjaxFilter_ParamsListJSON = "AjaxFilter/ParamsListJSON";

        public readonly static string MobileApplication_GetWorkContext = "MobileApplication/GetWorkContext";
        public readonly static string MobileApplication_UpdateNotificationDeviceInfo = "MobileApplication/UpdateNotificationDeviceInfo";

        /// <summary>
        /// Cart routes. The HTTP verb is chosen on the request, not by the path, so one route
        /// string serves whichever method the caller sets.
        /// </summary>
        public readonly static string ClientShoppingCart_LoadShoppingCartModel = "ClientShoppingCart/LoadShoppingCartModel";
        public readonly static string ClientShoppingCart_AddStoreProductToCart = "ClientShoppingCart/AddStoreProductToCart";
        public readonly static string ClientShoppingCart_DeleteCartItem = "ClientShoppingCart/DeleteCartItem";
        public readonly static string ClientShoppingCart_DeleteAllCartItems = "ClientShoppingCart/DeleteAllCartItems";
        public readonly static string ClientShoppingCart_UpdateQtyInCart = "ClientShoppingCart/UpdateQty";
        public readonly static string ClientShoppingCart_UpdateNoteInCart = "ClientShoppingCart/UpdateNote";

        public readonly static string Checkout_GetCartWarningsJSON = "checkout/GetCartWarningsJSON";

        /// <summary>
        /// Discount and last-minute order change routes, relative to the same base as the cart
        /// routes above.
        /// </summary>
        public readonly static string ShoppingCart_ApplyDiscountCouponJSON = "ShoppingCart/ApplyDiscountCouponJSON";
        public readonly static string ShoppingCart_RemoveDiscountCouponJSON = "ShoppingCart/RemoveDiscountCouponJSON";
        public readonly static string ShoppingCart_AddMoreProductsToLastOrder = "ShoppingCart/AddMoreProductsToLastOrder";
        public readonly static string ShoppingCart_LastMinuteUpdateOrder = "ShoppingCart/LastMinuteUpdateOrder";
        public readonly static string ShoppingCart_LastMinuteOrderCancelUpdate = "ShoppingCart/LastMinuteOrderCancelUpdate";
        public readonly static string ShoppingCart_ValidateOrderUpdateStatus = "ShoppingCart/ValidateOrderUpdateStatus";

        /// <summary>
        /// Delivery slot and zip code routes; the last one differs only in letter case from its
        /// controller prefix elsewhere and is sent as written.
        /// </summary>
        public readonly static string DeliveryTimeSlots_SelectShippingAddressJSON = "DeliveryTimeSlots/SelectShippingAddressJSON";
        public readonly static string DeliveryTimeSlots_ResetDeliverySettings = "DeliveryTimeSlots/ResetDeliverySettings";
        public readonly static string DeliveryTimeSlots_SelectDeliveryTimeSlotJSON = "DeliveryTimeSlots/SelectDeliveryTimeSlotJSON";
        public readonly static string DeliveryTimeSlots_SetDeliveryDate = "DeliveryTimeSlots/SetDeliveryDate";
        public readonly static string DeliveryTimeSlots_ValidateZipCode = "DeliveryTimeSlots/ValidateZipCode";
        public readonly static string DeliveryTimeSlots_ValidateStoreZipCode = "DeliveryTimeSlots/ValidateStoreZipCode";
        public readonly static string DeliveryTimeSlots_CurrentDeliveryInfoJSON = "deliverytimeslots/CurrentDeliveryInfoJson";

        /// <summary>
        /// Form loading routes for the checkout pages; the save routes that follow are separate
        /// paths, not verbs on these.
        /// </summary>
        public readonly static string Checkout_OpcShippingFormJSON = "checkout/OpcShippingFormJSON";
        public readonly static string Checkout_OpcBillingFormJSON = "checkout/OpcBillingFormJSON";

        public readonly static string Checkout_OpcSaveShippingJSON = "checkout/OpcSaveShippingJSON";
        public readonly static string Checkout_OpcSaveShippingMethodJSON = "checkout/OpcSaveShippingMethodJSON";
        public readonly static string Checkout_OpcSavePaymentMethodJSON = "checkout/OpcSavePaymentMethodJSON";
        public readonly static string Checkout_OpcSavePaymentInfoJSON = "checkout/OpcSavePaymentInfoJSON";
        public readonly static string Checkout_OpcConfirmOrderJSONWithTips = "checkout/OpcConfirmOrderJSONWithTips";
        public readonly static string Checkout_GetOrderPlacedNotice = "checkout/GetOrderPlacedNotice";
        public readonly static string Checkout_SubscriptionJSON = "checkout/SubscriptionJSON";

        public readonly static string Customer_InfoJSON = "customer/infoJSON";
        public readonly static string Customer_DeleteCurrentCustomer = "customer/DeleteCurrentCustomer";

        public readonly static string Country_GetStatesByCountryId = "country/GetStatesByCountryId";

        /// <summary>
        /// Address book routes. Get, add, edit and delete are each a distinct path rather than one
        /// path with different HTTP methods.
        /// </summary>
        public readonly static string Customer_AddressesJSON = "customer/addressesJSON";
        public readonly static string Customer_AddressGetNewJSON = "customer/AddressGetNewJSON";
        public readonly static string Customer_AddressAddJSON = "customer/AddressAddJSON";
        public readonly static string Customer_AddressGetJSON = "customer/AddressGetJSON";
        public readonly static string Customer_AddressEditJSON = "customer/AddressEditJSON";
        public readonly static string Customer_AddressDeleteJSON = "customer/AddressDeleteJSON";
        public readonly static string Customer_ValidateDeliveryAddress = "customer/ValidateDeliveryAddress";

        /// <summary>
        /// Stored card routes, following the same one-path-per-action pattern as the addresses.
        /// </summary>
        public readonly static string Customer_CardsJSON = "customer/CardsJSON";
        public readonly static string Customer_CardAddJSON = "customer/CardAddJSON";
        public readonly static string Customer_CardsGetJSON = "customer/CardsGetJSON";
        public readonly static string Customer_CardsEditJSON = "customer/CardsEditJSON";
        public readonly static string Customer_CardsDeleteJSON = "customer/CardsDeleteJSON";

        public readonly static string Customer_SubscriptionJSON = "customer/SubscriptionJSON";
        public readonly static string Customer_CancelRenewalJSON = "customer/CancelRenewalJSON";
        public readonly static string Customer_RestoreRenewalJSON = "customer/RestoreRenewalJSON";
        public readonly static string Customer_GetStoreAccountData = "customer/GetStoreAccountData";

        /// <summary>
        /// Order history routes, split across the customer and order controller prefixes.
        /// </summary>
        public readonly static string Customer_OrdersJSON = "customer/OrdersJSON";
        public readonly static string Customer_CancelOrder = "customer/CancelOrder";
        public readonly static string Order_DetailsJSON = "order/DetailsJSON";
        public readonly static string Order_ViewReceiptJSON = "order/ViewReceiptJSON";
        public readonly static string Order_SetOrderName = "Order/setorderName";
        public readonly static string Order_ReOrderJSON = "Order/ReOrderJSON";
        public readonly static string Order_OrderUpdateJSON = "Order/OrderUpdateJSON";

        public readonly static string Customer_ChangePasswordJSON = "customer/ChangePasswordJSON";
        public readonly static string Customer_RegisterJSON = "customer/RegisterJSON";
        public readonly static string Customer_PasswordRecoveryAjaxSend = "Customer/PasswordRecoveryAjaxSend";
        public readonly static string Common_AboutUsJSON = "common/AboutUsJSON";
        public readonly static string Common_KashrusJSON = "common/KashrusJSON";
        public readonly static string Common_ContactUsSendJSON = "common/ContactUsSendJSON";
        public readonly static string Topic_DeliveryJSON = "topic/DeliveryJSON";

        /// <summary>
        /// A single segment with no action part; it resolves to BaseUrl followed by
        /// 'subscriptions'.
        /// </summary>
        public readonly static string Subscription_Terms = "subscriptions";

        /// <summary>
        /// A three-segment route; Resource joins whatever follows the host unchanged, so extra path
        /// levels need no special handling.
        /// </summary>
        public readonly static string RecipesService_Recipes_GetByNavigationContext = "RecipesService/Recipes/GetByNavigationContext";
        public readonly static string RecipesService_Recipes_GetChefDetails = "RecipesService/Recipes/GetChefDetails";

        public readonly static string Catalog_BannersJSON = "Catalog/BannersJSON";
        public readonly static string Catalog_GroupSliderImagesJson = "Catalog/GroupSliderImagesJson";
        public readonly static string Catalog_IsAvailableZipCode = "Catalog/IsAvailableZipCode";
        public readonly static string Catalog_SearchTermAutoComplete = "Catalog/SearchTermAutoComplete";
        public readonly static string Multistore_SaveStoreSettings = "multistore/SaveStoreSettings";

        public readonly static string COMMON_SCREENSHOTSAVE = "common/ScreenshotSave";
        public readonly static string COMMON_TRACKERROR = "common/TrackError";
        /// <summary>
        /// Get and Set are separate routes; the request's method is set independently of which one
        /// is used.
        /// </summary>
        public readonly static string MOBILEAPPLICATION_GETAPPVERSIONS = "MobileApplication/GetAppVersions";
        public readonly static string MOBILEAPPLICATION_SETAPPVERSIONS = "MobileApplication/SetAppVersions";        
        public readonly static string MOBILEAPPLICATION_GETWEBGITINFO = "MobileApplication/GetWebGitInfo";
        public readonly static string SERVICEAREA_GETSPECIALSMESSAGE = "ServiceArea/GetSpecialsMessage";

        /// <summary>
        /// Delivery driver routes. They resolve against the same BaseUrl as the customer routes, so
        /// switching the server type moves them too.
        /// </summary>
        public readonly static string DeliveryService_GetDeliveryManDetails = "DeliveryService/GetDeliveryManDetails";
        public readonly static string DeliveryService_StartDelivery = "DeliveryService/StartDelivery";
        public readonly static string DeliveryService_SetDeliveryItemStatus = "DeliveryService/SetDeliveryItemStatus";
        public readonly static string DeliveryService_SetDeliveryItemNote = "DeliveryService/SetDeliveryItemNote";
        public readonly static string DeliveryService_StopDeliveryTrip = "DeliveryService/StopDeliveryTrip";
        public readonly static string DeliveryService_SetDeliveryPosition = "DeliveryService/SetDeliveryPosition";
        public readonly static string DeliveryService_SetDeliveryManPositions = "DeliveryService/SetDeliveryManPositions";
        public readonly static string DeliveryService_NavigateToDeliveryAddress = "DeliveryService/NavigateToDeliveryAddress";
        public readonly static string DeliveryService_SetDeliveryItemsOrder = "DeliveryService/SetDeliveryItemsOrder";
        public readonly static string DeliveryService_SaveDeliveryBox = "DeliveryService/SaveDeliveryBox";
        public readonly static string DeliveryService_UpdateLastDeliveryUtc = "DeliveryService/UpdateLastDeliveryUtc";
        public readonly static string DeliveryService_UpdateReturnToStoreUtc = "DeliveryService/UpdateReturnToStoreUtc";
        public readonly static string DeliveryService_UploadDeliveryPicture = "DeliveryService/UploadDeliveryPicture";
        public readonly static string DeliveryService_DeleteDeliveryPicture = "DeliveryService/DeleteDeliveryPicture";
        
        /// <summary>
        /// These are not routes: each value repeats its member name, so they serve as identifier
        /// strings rather than paths.
        /// </summary>
        public readonly static string KEY_ISORDERUPDATEMODE = "KEY_ISORDERUPDATEMODE";
        public readonly static string KEY_UPDATEORDERID = "KEY_UPDATEORDERID";
        public readonly static string KEY_RATED = "KEY_RATED";
        public readonly static string KEY_NOTIFICATIONDATA = "KEY_NOTIFICATIONDATA";

        public readonly static string Common_GetCandleLighting = "Common/GetCandleLighting";

        /// <summary>
        /// Absolute and independent of the server settings above, so changing ServerType or the
        /// custom URL does not affect it; the next member is a relative path kept separately from
        /// it.
        /// </summary>
        public readonly static string iFieldsBaseUrl = "https://cdn.cardknox.com";
        public readonly static string iFields_GET_TOKEN = "api/ifields/gettoken";
        /// <summary>
        /// Display text rather than a route.
        /// </summary>
        public readonly static string PLEASE_SELECT = "Select";

        /// <summary>
        /// An identifier string, not a route, that repeats its member name.
        /// </summary>
        public readonly static string SLIDER_LOADED = "SLIDER_LOADED";

        /// <summary>
        /// Page paths with no controller prefix. Each success path is its page path with '-success'
        /// added, so a prefix check for 'register-app' also matches 'register-app-success'.
        /// </summary>
        public readonly static string REGISTER_APP_URL = "register-app";
        public readonly static string REGISTER_SUCCESS_REDIRECT_URL = "register-app-success";

        /// <summary>
        /// Same naming pattern as the register pair: 'contactus-app-success' begins with
        /// 'contactus-app'.
        /// </summary>
        public readonly static string CONTACTUS_APP_URL = "contactus-app";
        public readonly static string CONTACTUS_SUCCESS_REDIRECT_URL = "contactus-app-success";
    }
}
