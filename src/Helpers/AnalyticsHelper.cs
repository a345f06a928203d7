/*
 * Records user actions on catalog, recipe, banner, search and checkout screens as analytics events
 * sent through a single IAnalyticsService. Each public Track method turns its arguments into one
 * or more events, usually a screen-specific event plus a generic one such as VIEW_ITEM,
 * VIEW_ITEM_LIST or VIEW_SEARCH_RESULTS. The event names and bundle keys come from the nested
 * Event and Param string constants. Every event passes through the two private LogEvent overloads:
 * the string form builds an item-name bundle, and the dictionary form hands the bundle to the
 * service and drops any exception. The service lives in a static field set by the constructor, and
 * callers normally reach the helper through the lazily created Instance.
 */
using System;
using System.Collections.Generic;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Analytics;
namespace QUARENEX.Mobiles.Helpers
{
    public class AnalyticsHelper
    {
        /// <summary>
        /// Shared by every instance, and each constructor call replaces it. It stays null if
        /// creating the Android service throws; each LogEvent call then fails inside its try and
        /// the event is lost.
        /// </summary>
        private static IAnalyticsService _service;
        private static AnalyticsHelper _instance;

        /// <summary>
        /// Any exception from creating the analytics service is swallowed, so building the helper
        /// never fails, and tracking then silently does nothing.
        /// </summary>
        public AnalyticsHelper()
        {
            try
            {
                //Instantiate the global tracker
                _service = new AndroidFirebaseAnalyticsService();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the helper on first access and returns that same object on every later access.
        /// </summary>
        public static AnalyticsHelper Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new AnalyticsHelper();

                return _instance;
            }
        }

        /// <summary>
        /// Page group names passed as the item category of Page_View events.
        /// TrackProductDetailsView uses Product and TrackRecipeDetailsClick uses Recipe.
        /// </summary>
        public class Group
        {
            public const string Recipes = "Recipes Catalog";
            public const string Chefs = "Chefs";
            public const string Category = "Products Catalog";
            public const string Product = "Product Details";
            public const string Recipe = "Recipe Details";

            public const string Other = "Other";
        }

        /// <summary>
        /// Event names handed unchanged to the analytics service.
        /// </summary>
        public class Event
        {
            public const string CategoryCarousel = "Category_Carousel";
            public const string ProductCarousel = "Product_Carousel";
            public const string BrandClick = "Category_Brand_Click";
            public const string AttributeClick = "Category_Attribute_Click";
            public const string SpaAttributeClick = "Category_SpaAttribute_Click";
            public const string PriceRangeClick = "Category_PriceRange_Click";

            public const string CategoryClick = "Category_Click";
            public const string SiteSearch = "Site_Search";

            public const string RecipeSearch = "Recipe_Search";
            public const string RecipeCategoryClick = "Recipes_Category_Click";
            public const string RecipeDetailsClick = "Recipes_Details_Click";
            public const string RecipePrintDetails = "Recipes_Print_Details";
            public const string RecipeShopByRecipe = "Recipes_Shop_By_Recipe";
            public const string RecipeChefDetails = "Recipes_Chef_Details";

            public const string PageView = "Page_View";
            public const string BannerClick = "Banner_Click";

            public const string AddPaymentInfo = "ADD_PAYMENT_INFO";
            public const string ViewSearchResults = "VIEW_SEARCH_RESULTS";
            public const string ViewItemList = "VIEW_ITEM_LIST";
            public const string ViewItem = "VIEW_ITEM";
            public const string UnlockAchievement = "UNLOCK_ACHIEVEMENT";
            public const string TutorialComplete = "TUTORIAL_COMPLETE";
            public const string TutorialBegin = "TUTORIAL_BEGIN";
            public const string SpendVirtualCurrency = "SPEND_VIRTUAL_CURRENCY";
            public const string SignUp = "SIGN_UP";
            public const string Share = "SHARE";
            public const string SelectContent = "SELECT_CONTENT";
            public const string Search = "SEARCH";
            public const string PresentOffer = "PRESENT_OFFER";
            public const string PurchaseRefund = "PURCHASE_REFUND";
            public const string Login = "LOGIN";
            public const string LevelUp = "LEVEL_UP";
            public const string JoinGroup = "JOIN_GROUP";
            public const string GenerateLead = "GENERATE_LEAD";
            public const string EcommercePurchase = "ECOMMERCE_PURCHASE";
            public const string EarnVirtualCurrency = "EARN_VIRTUAL_CURRENCY";
            public const string CampaignDetails = "CAMPAIGN_DETAILS";
            public const string BeginCheckout = "BEGIN_CHECKOUT";
            public const string AppOpen = "APP_OPEN";
            public const string AddToWishlist = "ADD_TO_WISHLIST";
            public const string AddToCart = "ADD_TO_CART";
            public const string PostScore = "POST_SCORE";
        }

        /// <summary>
        /// Keys used inside the event bundles.
        /// </summary>
        public class Param
        {
            public const string AchievementId = "ACHIEVEMENT_ID";
            public const string NumberOfRooms = "NUMBER_OF_ROOMS";
            public const string Origin = "ORIGIN";
            public const string Price = "PRICE";
            public const string Quantity = "QUANTITY";
            public const string Score = "SCORE";
            public const string SearchTerm = "SEARCH_TERM";
            public const string Shipping = "SHIPPING";
            public const string NumberOfPassengers = "NUMBER_OF_PASSENGERS";
            public const string SignUpMethod = "SIGN_UP_METHOD";
            public const string StartDate = "START_DATE";
            public const string Tax = "TAX";
            public const string Term = "TERM";
            public const string TransactionId = "TRANSACTION_ID";
            public const string TravelClass = "TRAVEL_CLASS";
            public const string Value = "VALUE";
            public const string VirtualCurrencyName = "VIRTUAL_CURRENCY_NAME";


            public const string Source = "SOURCE";
            public const string Medium = "MEDIUM";
            public const string NumberOfNights = "NUMBER_OF_NIGHTS";
            public const string Currency = "CURRENCY";
            public const string Aclid = "ACLID";
            public const string Campaign = "CAMPAIGN";
            public const string Character = "CHARACTER";
            public const string Content = "CONTENT";
            public const string ContentType = "CONTENT_TYPE";
            public const string Coupon = "COUPON";
            public const string Cp1 = "CP1";
            public const string Location = "LOCATION";
            public const string Destination = "DESTINATION";
            public const string EndDate = "END_DATE";
            public const string FlightNumber = "FLIGHT_NUMBER";
            public const string GroupId = "GROUP_ID";
            public const string ItemCategory = "ITEM_CATEGORY";
            public const string ItemId = "ITEM_ID";
            public const string ItemLocationId = "ITEM_LOCATION_ID";
            public const string ItemName = "ITEM_NAME";
            public const string Level = "LEVEL";
        }

        /// <summary>
        /// The attribute becomes the item name and the group becomes the category of
        /// Category_Attribute_Click. In the VIEW_ITEM event the attribute is the id and the group
        /// is the name.
        /// </summary>
        public void TrackAttributeClick(string group, string attribute)
        {
            LogEvent(Event.AttributeClick, attribute, group);
            LogEvent(Event.ViewItem, new Dictionary<string, object>
            {
                {Param.ItemId, attribute},
                {Param.ItemName, group},
                {Param.ItemCategory, "Attribute"}
            });
        }

        /// <summary>
        /// A null or empty advertiser becomes Unknown before either bundle is built, so both events
        /// carry it. The banner bundle uses literal keys equal to Param.ItemName and
        /// Param.ItemCategory, plus a lowercase href key whose value is passed through unchecked
        /// and may be null.
        /// </summary>
        public void TrackBannerClick(string advertiser, string banner, string href)
        {
            if (string.IsNullOrEmpty(advertiser))
                advertiser = "Unknown";

            var bundle = new Dictionary<string, object>
            {
                {"ITEM_NAME", banner},
                {"ITEM_CATEGORY", advertiser},
                {"href", href}
            };
            LogEvent(Event.BannerClick, bundle);
            LogEvent(Event.ViewItem, new Dictionary<string, object>
            {
                {Param.ItemId, banner},
                {Param.ItemName, advertiser},
                {Param.ItemCategory, "Banner"}
            });
        }

        /// <summary>
        /// A null or empty brand makes the string overload of LogEvent skip Category_Brand_Click.
        /// The VIEW_ITEM event is still sent, with an empty id and name, because the dictionary
        /// overload does no such check.
        /// </summary>
        public void TrackBrandClick(string brand)
        {
            LogEvent(Event.BrandClick, brand);
            LogEvent(Event.ViewItem,
                new Dictionary<string, object>
                {
                    {Param.ItemId, brand},
                    {Param.ItemName, brand},
                    {Param.ItemCategory, "Brand"}
                });
        }

        /// <summary>
        /// Sends the same pair of events as TrackCategoryClick, but under the carousel event name.
        /// </summary>
        public void TrackCategoryCarouselClick(string category)
        {
            LogEvent(Event.CategoryCarousel, category);
            LogEvent(Event.ViewItemList,
                new Dictionary<string, object>
                {
                    {Param.ItemCategory, category}
                });

        }

        public void TrackCategoryClick(string category)
        {
            LogEvent(Event.CategoryClick, category);
            LogEvent(Event.ViewItemList,
                new Dictionary<string, object>
                {
                    {Param.ItemCategory, category}
                });
        }

        /// <summary>
        /// An empty page sends nothing, because the string overload of LogEvent returns early.
        /// </summary>
        public void TrackPageView(string page, string group)
        {
            LogEvent(Event.PageView, page, group);
        }

        public void TrackPriceRangeClick(string priceRange)
        {
            LogEvent(Event.PriceRangeClick, priceRange);
            LogEvent(Event.ViewItem,
                new Dictionary<string, object>
                {
                    {Param.ItemId, priceRange},
                    {Param.ItemName, priceRange},
                    {Param.ItemCategory, "Price Range"}
                });
        }

        public void TrackProductCarouselClick(string product)
        {
            LogEvent(Event.ProductCarousel, product);
            LogEvent(Event.ViewItem,
                new Dictionary<string, object>
                {
                    {Param.ItemId, product},
                    {Param.ItemName, product},
                    {Param.ItemCategory, "Product"}
                });
        }

        /// <summary>
        /// Logs a Page_View in the Product Details group with the product as the item name, then a
        /// VIEW_ITEM for the same product.
        /// </summary>
        public void TrackProductDetailsView(string product)
        {
            TrackPageView(product, Group.Product);
            LogEvent(Event.ViewItem,
                new Dictionary<string, object>
                {
                    {Param.ItemId, product},
                    {Param.ItemName, product},
                    {Param.ItemCategory, "Product"}
                });
        }

        /// <summary>
        /// The result string fills the item-category argument, so it is stored under ITEM_CATEGORY
        /// of the Site_Search event. Only the query goes into VIEW_SEARCH_RESULTS.
        /// </summary>
        public void TrackProductSearch(string query, string result)
        {
            LogEvent(Event.SiteSearch, query, result);

            var bundle = new Dictionary<string, object>
            {
                {Param.SearchTerm, query}
            };
            LogEvent(Event.ViewSearchResults, bundle);
        }

        /// <summary>
        /// Sends three events: the recipe-specific one, the generic Category_Click also sent by
        /// TrackCategoryClick, and VIEW_ITEM_LIST.
        /// </summary>
        public void TrackRecipeCategoryClick(string category)
        {
            LogEvent(Event.RecipeCategoryClick, category);
            LogEvent(Event.CategoryClick, category);
            LogEvent(Event.ViewItemList,
                    new Dictionary<string, object>
                    {
                        {Param.ItemCategory, category}
                    });
        }

        public void TrackRecipeChefPageView(string chef)
        {
            LogEvent(Event.RecipeChefDetails, chef);
            LogEvent(Event.ViewItem,
                    new Dictionary<string, object>
                    {
                        {Param.ItemId, chef},
                        {Param.ItemName, chef},
                        {Param.ItemCategory, "Recipes Chef"}
                    });
        }

        /// <summary>
        /// The events go out in this order: Recipes_Details_Click, then a Page_View in the Recipe
        /// Details group, then VIEW_ITEM.
        /// </summary>
        public void TrackRecipeDetailsClick(string recipe)
        {
            LogEvent(Event.RecipeDetailsClick, recipe);
            TrackPageView(recipe, Group.Recipe);
            LogEvent(Event.ViewItem,
                new Dictionary<string, object>
                {
                    {Param.ItemId, recipe},
                    {Param.ItemName, recipe},
                    {Param.ItemCategory, "Recipe"}
                });
        }

        public void TrackRecipePrintDetailsClick(string recipe)
        {
            LogEvent(Event.RecipePrintDetails, recipe);
        }

        public void TrackRecipeSearch(string query, string result)
        {
            LogEvent(Event.RecipeSearch, query, result);
            LogEvent(Event.ViewSearchResults,
                new Dictionary<string, object>
                {
                    {Param.SearchTerm, query}
                });
        }

        public void TrackRecipeShopByRecipeClick(string recipe)
        {
            LogEvent(Event.RecipeShopByRecipe, recipe);
        }

        /// <summary>
        /// Unlike TrackAttributeClick, no VIEW_ITEM event follows.
        /// </summary>
        public void TrackSpaAttributeClick(string group, string attribute)
        {
            LogEvent(Event.SpaAttributeClick, attribute, group);
        }

        /// <summary>
        /// Does nothing unless the model, its cart and the cart's item list are all present. Each
        /// cart item yields one ADD_TO_CART event, and one ECOMMERCE_PURCHASE event then carries
        /// the order totals. OrderTotalsModel must be non-null here, because it is read outside
        /// LogEvent's try and a failure there reaches the caller.
        /// </summary>
        public void TrackCheckout(CheckoutConfirmModel model)
        {
            if ((model != null) && ((model.ShoppingCartModel != null) && (model.ShoppingCartModel.Items != null)))
            {
                foreach (
                    ShoppingCartModel.ShoppingCartItemModel item in model.ShoppingCartModel.Items)
                {
                    // The product name is used as the item id as well. Currency is fixed at USD.
                    // Price prefers the special price when it is above zero: special 8 with unit
                    // 10 gives 8, and special 0 with unit 10 gives 10.
                    LogEvent(Event.AddToCart,
                        new Dictionary<string, object>
                        {
                            {Param.Quantity, item.Quantity},
                            {Param.ItemCategory, item.ProductCategory},
                            {Param.ItemName, item.ProductName},
                            {Param.ItemId, item.ProductName},
                            {Param.Currency, "USD"},
                            {Param.Value, item.SubTotalValue},
                            {Param.Price,
                            (item.SpecialPriceValue > 0) ? item.SpecialPriceValue : item.UnitPriceValue}
                        }
                    );
                }

                var bundle = new Dictionary<string, object>
                {
                    {Param.Currency, "USD"},
                    {Param.Value, model.OrderTotalsModel.OrderTotalValue},
                    {Param.Tax, model.OrderTotalsModel.TaxValue},
                    {Param.Shipping, model.OrderTotalsModel.ShippingValue}
                };
                LogEvent(Event.EcommercePurchase, bundle);
            }
        }

        /// <summary>
        /// A null or empty item name produces no event at all, and the category key is added only
        /// when it is non-empty. For example, LogEvent(Event.PageView, "Home") sends a bundle
        /// holding only ITEM_NAME = Home.
        /// </summary>
        private void LogEvent(string eventType, string itemName, string itemCategory = null)
        {
            if (string.IsNullOrEmpty(itemName))
                return;

            var bundle = new Dictionary<string, object>
            {
                {Param.ItemName, itemName}
            };

            if (!string.IsNullOrEmpty(itemCategory))
                bundle.Add(Param.ItemCategory, itemCategory);

            LogEvent(eventType, bundle);
        }

        /// <summary>
        /// Every event reaches the service through here. Any exception, including one caused by a
        /// null service, is swallowed so that tracking never interrupts the caller.
        /// </summary>
        private void LogEvent(string eventType, Dictionary<string, object> bundle)
        {
            try {
                _service.LogEvent(eventType, bundle);
            } catch (Exception) {
            }
        }
    }
}
