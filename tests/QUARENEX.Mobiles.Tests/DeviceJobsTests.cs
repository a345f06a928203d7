/*
 * Starts the device program against one ShopServer shared by the whole class, since these tests
 * only browse and search, and reads each reply by index, reply 0 being the start. Each Run is
 * still a fresh process with an empty data folder.
 */
using Xunit;
using static QUARENEX.Mobiles.Tests.DeviceRunner;

namespace QUARENEX.Mobiles.Tests;

/// <summary>The app started on the device as a person starts it, against ShopServer.</summary>
public class DeviceJobsTests : IClassFixture<ShopServerFixture>
{
    readonly ShopServerFixture _shop;

    public DeviceJobsTests(ShopServerFixture shop) => _shop = shop;

    [Fact]
    public void StartReachesTheMainScreenWithTheSeededCategories()
    {
        var replies = Replies(Run(_shop.Url, "screen"));

        Assert.Contains("started MainActivity", replies[0]);
        var screen = replies[1];
        Assert.StartsWith("screen\nMainActivity", screen);
        foreach (var category in new[] { "Produce", "Dairy", "Bakery", "Meat" })
            Assert.Contains($"txtCategoryName TextView \"{category}\"", screen);
    }

    [Fact]
    public void TappingACategoryListsItsSubCategoriesThenItsProducts()
    {
        // Reply 2 is the screen after opening a category, reply 4 after opening one of its
        // subcategories, and reply 7 after opening grid cell 4 and tapping Previous.
        var replies = Replies(Run(_shop.Url, "item gridCatalog 2", "screen", "item gridCatalog 1", "screen", "item gridCatalog 4", "tap btnPrevDetail", "screen"));

        var subcategories = replies[2];
        Assert.Contains("\"Milk\"", subcategories);
        Assert.Contains("\"Cheese\"", subcategories);
        Assert.DoesNotContain("\"Produce\"", subcategories);
        var products = replies[4];
        // GridRow's indentation matches only rows of the product grid, so a product shown in a
        // deeper carousel row can neither satisfy nor break these checks.
        Assert.Contains(GridRow + "\"Whole Milk Gallon\"", products);
        Assert.DoesNotContain(GridRow + "\"Cheddar Cheese 8 oz\"", products);
        // The footer's cell past the last product opens that last product, so Previous shows the one before it.
        Assert.Contains("page 1 of 3\n        imgProduct ImageView\n        txtProductName TextView \"2% Milk Half Gallon\"", replies[7]);
    }

    [Fact]
    public void UnreachableServerShowsTheAppsErrorDialog()
    {
        // The two dialog OK commands answer the error dialogs; then item 5 of the user menu opens
        // Settings, as reply 5 shows.
        var output = Run("http://127.0.0.1:1/", "screen", "dialog OK", "dialog OK", "tap btnUserMenu", "item lstUserMenu 5", "screen");

        Assert.Contains("We Are Sorry", output);
        Assert.Contains("Please check internet connection", output);
        // Settings still opens, for a guest, so the server can be corrected there.
        var replies = Replies(output);
        Assert.Contains("started SettingsActivity", replies[5]);
        Assert.DoesNotContain("error:", replies[5]);
        Assert.Contains("edtCustomServerUrl EditText \"http://127.0.0.1:1/\"", replies[6]);
        Assert.DoesNotContain("edtCurrentVersion", replies[6]);
    }

    [Fact]
    public void SearchSuggestsThenListsTheMatchingProducts()
    {
        var replies = Replies(Run(_shop.Url, "tap btnSearch", "type etSearch milk", "screen", "tap btnSeeAll", "screen"));

        // Reply 3 is the screen after typing milk, still on the suggestions; reply 5, after See
        // all, must hold only product rows and no category cells.
        Assert.Contains("btnSeeAll Button \"See all 3 results\"", replies[3]);
        foreach (var product in new[] { "Whole Milk Gallon", "2% Milk Half Gallon", "Almond Milk" })
            Assert.Contains(GridRow + $"\"{product}\"", replies[5]);
        Assert.DoesNotContain("category_item_layout", replies[5]);
    }
}
