using System.Text.RegularExpressions;
using Xunit;
using static QUARENEX.Mobiles.Tests.DeviceRunner;

namespace QUARENEX.Mobiles.Tests;

/// <summary>Registering, the account's cards, the store choice and the admin's settings, on the device.</summary>
public class DeviceAccountSettingsJobsTests : IClassFixture<ShopServerFixture>
{
    readonly ShopServerFixture _shop;

    public DeviceAccountSettingsJobsTests(ShopServerFixture shop) => _shop = shop;

    [Fact]
    public async Task RegisterPageSuccessReturnsToLoginWhereTheNewCustomerSignsIn()
    {
        // The person's form on the register page: the web view stand-in shows no page, so the test posts it.
        using var http = new HttpClient();
        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["FirstName"] = "Rita", ["LastName"] = "Reader", ["Email"] = "rita@example.com", ["Password"] = "rita123", ["ConfirmPassword"] = "rita123",
        });
        var posted = await (await http.PostAsync(_shop.Url + "greenfield/register-app", form)).Content.ReadAsStringAsync();
        var success = Regex.Match(posted, "url=([^\"]+)").Groups[1].Value;

        var replies = Replies(Run(_shop.Url, "tap btnUserMenu", "item lstUserMenu 1", "screen", "web wv_content " + success,
            "dialog OK", "type etTxtEmail rita@example.com", "type etPassword rita123", "tap btnLogin"));

        Assert.EndsWith("wv_content WebView url=" + _shop.Url + "/greenfield/register-app", replies[3]);
        Assert.Contains("dialog: Registration successful.", replies[4]);
        Assert.Contains("finished LoginActivity", replies[8]);
    }

    [Fact]
    public void EditedCardIsSavedWithItsNewExpiryThenDeletedFromItsForm()
    {
        var replies = Replies(Run(_shop.Url, AsCustomer(
            "tap btnUserMenu", "item lstUserMenu 0", "tap btnCreditDebitCards", "item gridCards 0", "type etSecurityCode 123",
            "item spnExpireMonth 1", "item spnExpireYear 2", "tap btnSave", "screen", "item gridCards 0", "tap btnDelete", "screen")));

        Assert.Contains($"txtCardNumber TextView \"************1111 1/{DateTime.Today.Year + 1}\"", replies[14]);
        var deleted = replies[17];
        Assert.Contains("txtTitle TextView \"Manage Cards\"", deleted);
        Assert.DoesNotContain("txtCardNumber", deleted);
        Assert.DoesNotContain("newCardFragment", deleted);
    }

    [Fact]
    public void SelectingTheSecondStoreListsItsOwnAssortment()
    {
        var replies = Replies(Run(_shop.Url, AsCustomer(
            "tap btnUserMenu", "item lstUserMenu 2", "tap btnStoreName 1", "item gridCatalog 2", "item gridCatalog 1", "screen")));

        Assert.Contains("started SelectStoreActivity", replies[7]);
        Assert.Contains("finished SelectStoreActivity", replies[8]);
        Assert.Contains(GridRow + "\"Whole Milk Gallon\"", replies[11]);
        Assert.DoesNotContain(GridRow + "\"Almond Milk\"", replies[11]);
    }

    [Fact]
    public async Task AdminSetsAMinimumVersionAboveTheAppsAndTheNextStartAsksForAnUpdate()
    {
        // A server of its own: the raised minimum would stop the other tests' starts.
        var shop = new ShopServerFixture();
        await shop.InitializeAsync();
        try
        {
            var replies = Replies(Run(shop.Url, "tap btnUserMenu", "item lstUserMenu 0", "type etTxtEmail admin@example.com", "type etPassword admin123",
                "tap btnLogin", "tap btnUserMenu", "item lstUserMenu 9", "type edtMinVersion 2", "tap btnSave"));
            var restart = Run(shop.Url, "screen");

            Assert.Contains("started SettingsActivity", replies[7]);
            Assert.Contains("dialog: Success saved.", replies[9]);
            Assert.Contains("dialog: Update required", restart);
            Assert.DoesNotContain("started MainActivity", restart);
        }
        finally
        {
            await shop.DisposeAsync();
        }
    }
}
