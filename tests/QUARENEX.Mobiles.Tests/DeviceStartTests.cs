using Xunit;

namespace QUARENEX.Mobiles.Tests;

/// <summary>The app started on the device as a person starts it, against ShopServer.</summary>
[Collection("shop")]
public class DeviceStartTests
{
    readonly ShopServerFixture _shop;

    public DeviceStartTests(ShopServerFixture shop) => _shop = shop;

    /// <summary>What the device printed for each command, the start first.</summary>
    static string[] Replies(string output) => output.ReplaceLineEndings("\n").Split("\n> ");

    [Fact]
    public void StartReachesTheMainScreenWithTheSeededCategories()
    {
        var replies = Replies(DeviceRunner.Run(_shop.Url, "screen"));

        Assert.Contains("started MainActivity", replies[0]);
        var screen = replies[1];
        Assert.StartsWith("screen\nMainActivity", screen);
        foreach (var category in new[] { "Produce", "Dairy", "Bakery", "Meat" })
            Assert.Contains($"txtCategoryName TextView \"{category}\"", screen);
    }

    [Fact]
    public void TappingACategoryListsItsSubCategoriesThenItsProducts()
    {
        var replies = Replies(DeviceRunner.Run(_shop.Url, "item gridCatalog 2", "screen", "item gridCatalog 1", "screen"));

        var subcategories = replies[2];
        Assert.Contains("\"Milk\"", subcategories);
        Assert.Contains("\"Cheese\"", subcategories);
        Assert.DoesNotContain("\"Produce\"", subcategories);
        var products = replies[4];
        // A product row of the grid, not of the best-seller carousel nested deeper.
        const string row = "\n        txtProductName TextView ";
        Assert.Contains(row + "\"Whole Milk Gallon\"", products);
        Assert.DoesNotContain(row + "\"Cheddar Cheese 8 oz\"", products);
    }

    [Fact]
    public void UnreachableServerShowsTheAppsErrorDialog()
    {
        var output = DeviceRunner.Run("http://127.0.0.1:1/", "screen");

        Assert.Contains("We Are Sorry", output);
        Assert.Contains("Please check internet connection", output);
    }
}
