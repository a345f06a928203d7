/*
 * Checks the catalog on the device against the shared ShopServerFixture: home slides and banners,
 * specials and favorites, filters, the category drawer, Passover mode, the deli menu, product
 * templates and toppings, recipes and the barcode scanner. Each test runs one DeviceRunner session
 * and asserts on the text of replies picked by index, often with GridRow as the prefix of a
 * product tile. None of them starts a server of its own, so these tests need data the others leave
 * unchanged, such as stock and the store list.
 */
using Xunit;
using static QUARENEX.Mobiles.Tests.DeviceRunner;

namespace QUARENEX.Mobiles.Tests;

/// <summary>The catalog's promotions, specials, favorites, product and recipe pages and the scanner, on the device.</summary>
public class DeviceCatalogJobsTests : IClassFixture<ShopServerFixture>
{
    /// <summary>
    /// Shared by this class's tests through xUnit's class fixture.
    /// </summary>
    readonly ShopServerFixture _shop;

    public DeviceCatalogJobsTests(ShopServerFixture shop) => _shop = shop;

    [Fact]
    public void HomeSlideAndCategoryBannerOpenTheirPagesInTheApp()
    {
        // The third slide's banner leads to a recipe page. After going home, the second banner in
        // the third category leads to the Meat category.
        var replies = Replies(Run(_shop.Url, "item carousel 2", "tap imgBanner", "screen", "tap btnHome", "item gridCatalog 2", "tap imgBanner 1", "screen"));

        Assert.Contains("txtName TextView \"Recipes\"", replies[3]);
        Assert.Contains("txtTitle TextView \"Apple Crumble\"", replies[3]);
        var meat = replies[7];
        Assert.Contains("txtName TextView \"Meat\"", meat);
        Assert.Contains(GridRow + "\"Beef Brisket\"", meat);
        // The banner tap's reply must not hand its link to another app, so the page opens inside
        // the app.
        Assert.DoesNotContain("sent to another app", replies[6]);
    }

    [Fact]
    public void BackKeyLeavesTheWeeklySpecialsAndBackButtonTheCustomersFavorites()
    {
        // Specials is left with the back key and Favorites with its own back button, and each time
        // the home screen's Dairy category must show again.
        var replies = Replies(Run(_shop.Url, AsCustomer("tap btnSpecials", "screen", "back", "screen", "tap btnFavorites", "screen", "tap btnBack", "screen")));

        Assert.Contains(GridRow + "\"Chocolate Babka\"", replies[7]);
        Assert.DoesNotContain(GridRow + "\"Challah\"", replies[7]);
        Assert.Contains("txtCategoryName TextView \"Dairy\"", replies[9]);
        Assert.Contains(GridRow + "\"Whole Milk Gallon\"", replies[11]);
        Assert.DoesNotContain(GridRow + "\"Almond Milk\"", replies[11]);
        Assert.Contains("txtCategoryName TextView \"Dairy\"", replies[13]);
    }

    [Fact]
    public void BrandOrAttributeChosenInFilterNarrowsTheCategorysProducts()
    {
        // Filter row 3 is picked, the dump shows the brand with its product count at row 4, and
        // picking row 4 narrows Milk to that brand. A second filter, rows 0 and 2, leaves one
        // product.
        var replies = Replies(Run(_shop.Url, "item gridCatalog 2", "item gridCatalog 1", "tap btnFilter", "item filterlist 3", "screen", "item filterlist 4", "screen",
            "tap btnHome", "item gridCatalog 2", "item gridCatalog 1", "tap btnFilter", "item filterlist 0", "item filterlist 2", "screen"));

        Assert.Contains("[4] TextView \"Dairy Delight (2)\"", replies[5]);
        var brand = replies[7];
        Assert.Contains("txtName TextView \"Dairy Delight\"", brand);
        Assert.Contains(GridRow + "\"Whole Milk Gallon\"", brand);
        Assert.Contains(GridRow + "\"2% Milk Half Gallon\"", brand);
        Assert.DoesNotContain(GridRow + "\"Almond Milk\"", brand);
        // Vegan leaves one product, which opens at once.
        Assert.Contains("detailPager NonSwipeableViewPager page 0 of 1\n        imgProduct ImageView\n        txtProductName TextView \"Almond Milk\"", replies[14]);
    }

    [Fact]
    public void DrawerStartsAtTheStoreAndItsBackGoesUpOneLevel()
    {
        // Two taps on grid item 2 go two levels down before the drawer is opened.
        var replies = Replies(Run(_shop.Url, "item gridCatalog 2", "item gridCatalog 2", "tap btnMenu", "screen", "tap btnParentCategory", "screen"));

        var drawer = replies[4];
        // With two stores the root entry is the store's name.
        Assert.Contains("txtMenu TextView \"GREENFIELD\"", drawer);
        Assert.DoesNotContain("txtMenu TextView \"Produce\"", drawer);
        Assert.Contains("txtParentCategory TextView \"Cheese\"", drawer);
        Assert.Contains("txtCategoryName TextView \"Milk\"", replies[6]);
    }

    [Fact]
    public void PassoverModeListsOnlyCategoriesWithPassoverProducts()
    {
        // Regular is tapped while Regular mode is on, then Passover is tapped twice, and finally a
        // category is opened in Passover mode.
        var replies = Replies(Run(_shop.Url, "tap BtnRegular", "screen", "tap BtnPassover", "screen", "tap BtnPassover", "screen", "item gridCatalog 2", "screen"));

        // The button of the mode already shown changes nothing.
        Assert.Contains("\"Bakery\"", replies[2]);
        Assert.DoesNotContain("\"Bakery\"", replies[4]);
        Assert.DoesNotContain("\"Bakery\"", replies[6]);
        Assert.Contains("txtCategoryName TextView \"Milk\"", replies[8]);
        Assert.DoesNotContain("\"Cheese\"", replies[8]);
    }

    [Fact]
    public void BakeryShowsItsPreOrderNoticeAndTheDeliCategoryOpensTheDeliMenu()
    {
        // Grid item 3 shows the pre-order notice and item 5 opens the deli menu. User menu item 4,
        // opened over Bakery, picks the first deli menu.
        var replies = Replies(Run(_shop.Url, "item gridCatalog 3", "screen", "tap btnHome", "item gridCatalog 5", "screen",
            "tap btnHome", "item gridCatalog 3", "tap btnUserMenu", "item lstUserMenu 4", "item lstDeliMenu 0", "screen"));

        Assert.Contains("txtSiteMessage TextView \"Bakery items require pre-order 2 days in advance", replies[2]);
        Assert.Contains("txtName TextView \"Shabbos Menu\"", replies[5]);
        // Picked from the user menu over Bakery, the menu lists all its products, not only the bakery's.
        var menu = replies[11];
        // The selected chip holds only the menu's name, followed straight by the filter button.
        Assert.Contains("recSelected RecyclerView\n        [0] LinearLayout\n          txtName TextView \"Shabbos Menu\"\n      btnFilter", menu);
        foreach (var product in new[] { "Challah", "Chocolate Babka", "Chicken Breast", "Beef Brisket" })
            Assert.Contains(GridRow + $"\"{product}\"", menu);
    }

    [Fact]
    public void ProductPageDrawsItsTemplateAndClosesWhenTheCatalogGoesHome()
    {
        // On the challah, option 1 is checked and the quantity raised to 2 before the dump. Going
        // home must close the product page. Then a product two levels into the third category is
        // switched to by-the-case pricing.
        var replies = Replies(Run(_shop.Url, "item gridCatalog 3", "item gridCatalog 1", "check chbBtn 1", "tap btnPlus", "screen", "tap btnHome", "screen",
            "item gridCatalog 2", "item gridCatalog 1", "item gridCatalog 2", "check chkByCase", "screen"));

        var challah = replies[5];
        Assert.Contains("TextView \"Topping\"", challah);
        Assert.Contains("chbBtn CheckBox \"Sesame [+$0.50]\" [x]", challah);
        Assert.Contains("txtPrice TextView \"$6.49\"", challah);
        Assert.Contains("txtQuantity TextView \"2\"", challah);
        Assert.DoesNotContain("detailsLayout", replies[7]);
        // By the case, both the special price and the struck regular one are the case's.
        Assert.Contains("txtPrice TextView \"$13.74\"\n        txtOriginalPrice TextView \"$16.74\"", replies[12]);
    }

    [Fact]
    public void CustomerAddsTheChosenToppingAndQuantityAndIsToldWhatIsOutOfStock()
    {
        // The first add in Dairy makes the customer book a slot. In Bakery the dump shows the
        // Select button, then the sesame challah is added twice, the cart is opened, and an add in
        // another category hits a product out of stock.
        var replies = Replies(Run(_shop.Url, AsCustomer(
            "item gridCatalog 2", "item gridCatalog 1", "tap btnAddToCart 0", BookFirstOpenDay(),
            "tap btnHome", "item gridCatalog 3", "screen", "tap btnAddToCart 0", "check chbBtn 1", "tap btnPlus", "tap btnAddToCart 4", "screen",
            "tap btnCart", "screen", "back", "tap btnHome", "item gridCatalog 1", "item gridCatalog 2", "tap btnAddToCart 3")));

        Assert.Contains("btnAddToCart Button \"Select\"", replies[15]);
        var added = replies[20];
        Assert.Contains("txtInCart TextView \"2 in cart\"", added);
        Assert.Contains("chbBtn CheckBox \"Sesame [+$0.50]\" [x]", added);
        // $12.98 is 2 × $6.49, the price shown for a sesame challah on the product page in the
        // template test.
        Assert.Contains("txt_total_price TextView \"$12.98\"", replies[22]);
        // Challah needs two days' notice, so with a 9am slot less than two days away it carries the clock of an item not
        // available by its cut-off.
        if (FirstOpenDay.AddHours(9) < DateTime.Now.AddHours(48))
            Assert.Contains("imgClock ImageView\n                txtProductName TextView \"Challah\"", replies[22]);
        Assert.Contains("dialog: Organic Baby Spinach is out of stock.", replies[27]);
    }

    [Fact]
    public void RecipeListsItsIngredientsAndATappedOneShowsItsProducts()
    {
        // The third recipe's ingredients are listed, and tapping the second one opens a product
        // list for that ingredient.
        var replies = Replies(Run(_shop.Url, "tap btnRecipes", "item gridCatalog 3", "screen", "tap txtIngredient 1", "screen"));

        Assert.Contains("txtIngredient TextView \"Tomatoes\"", replies[3]);
        Assert.Contains("txtIngredient TextView \"Baby spinach\"", replies[3]);
        var tomatoes = replies[5];
        Assert.Contains("txtName TextView \"Tomatoes\"", tomatoes);
        Assert.Contains(GridRow + "\"Tomatoes on the Vine\"", tomatoes);
        Assert.DoesNotContain(GridRow + "\"Romaine Lettuce\"", tomatoes);
    }

    [Fact]
    public void RecipesListByCategoryAndASearchFindsARecipeOrSaysItIsNotFound()
    {
        // Prefix of a recipe tile's title line, indentation included, so only tile titles match
        // and not page headers.
        const string Tile = "\n        txtTitle TextView ";
        // First Bakery in the Passover mode, which has no products, hides the grid.
        var replies = Replies(Run(_shop.Url, "item gridCatalog 3", "tap BtnPassover", "tap btnRecipes", "tap btnMenu", "item lstMenu 2", "screen",
            "tap btnSearch", "type etSearch crumble\\n", "screen", "tap btnSearch", "type etSearch pizza\\n"));

        var mains = replies[6];
        Assert.Contains("txtName TextView \"Main Dishes\"", mains);
        Assert.Contains(Tile + "\"Slow Cooked Brisket\"", mains);
        Assert.Contains(Tile + "\"Grilled Cheese\"", mains);
        Assert.DoesNotContain(Tile + "\"Apple Crumble\"", mains);
        // The Passover Bakery's empty-grid notice must not carry over into the recipe list.
        Assert.DoesNotContain("txtNoProducts", mains);
        var found = replies[9];
        Assert.Contains(Tile + "\"Apple Crumble\"", found);
        Assert.DoesNotContain(Tile + "\"Slow Cooked Brisket\"", found);
        Assert.Contains("dialog: Recipe not found", replies[11]);
    }

    [Fact]
    public void ScannedBarcodeOpensItsProductOrTellsWhyNot()
    {
        // Three scans in turn: a known code in stock, a known code out of stock, and a code no
        // product has. OK closes the out-of-stock dialog so the next search can start.
        var replies = Replies(Run(_shop.Url, "tap btnSearch", "tap btnScan", "scan SKU-1009", "screen",
            "tap btnSearch", "tap btnScan", "scan SKU-1008", "dialog OK", "tap btnSearch", "tap btnScan", "scan 0123456789"));

        Assert.Contains("detailPager NonSwipeableViewPager page 0 of 1\n        imgProduct ImageView\n        txtProductName TextView \"Whole Milk Gallon\"", replies[4]);
        Assert.Contains("dialog: Product is out of stock", replies[7]);
        Assert.Contains("dialog: Product not found", replies[11]);
    }
}
