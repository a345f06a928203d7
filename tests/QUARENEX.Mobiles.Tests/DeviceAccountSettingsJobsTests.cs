/*
 * Drives the app on the device with DeviceRunner's Run against a running ShopServerFixture, then
 * splits the output with Replies and checks the sign-up, password recovery, profile, cards,
 * subscription, store choice, admin settings and diagnostics flows by the text of chosen replies.
 * Each assertion picks a reply by its index, so adding or removing a command, including the
 * sign-in steps AsCustomer puts in front, shifts every later index. Tests whose changes would
 * reach other tests run through OnAServerOfTheirOwn, or, for the raised minimum version, on a
 * ShopServerFixture the test creates and disposes itself. The rest share the class fixture's
 * server.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;
using static QUARENEX.Mobiles.Tests.DeviceRunner;

namespace QUARENEX.Mobiles.Tests;

/// <summary>Registering, password recovery, the profile, the account's cards and subscription, the store choice, the admin's settings and the diagnostics, on the device.</summary>
public class DeviceAccountSettingsJobsTests : IClassFixture<ShopServerFixture>
{
    /// <summary>
    /// One server for every test in the class, given by xUnit's class fixture, so anything a test
    /// stores on it is seen by the tests that run after it.
    /// </summary>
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
        // Posts the form straight to the register page and reads the page it answers with as text.
        var posted = await (await http.PostAsync(_shop.Url + "greenfield/register-app", form)).Content.ReadAsStringAsync();
        // Takes the text after the first "url=" up to the next double quote; with no match,
        // Groups[1].Value is an empty string and the web command gets no address.
        var success = Regex.Match(posted, "url=([^\"]+)").Groups[1].Value;

        // Signed out, user menu item 1 opens the register web view. The screen dump shows its
        // address, and loading the success address raises the dialog. After OK the login form
        // takes the new credentials.
        var replies = Replies(Run(_shop.Url, "tap btnUserMenu", "item lstUserMenu 1", "screen", "web wv_content " + success,
            "dialog OK", "type etTxtEmail rita@example.com", "type etPassword rita123", "tap btnLogin"));

        // replies[3] is the dump taken by "screen", while the web view still shows the register
        // page.
        Assert.EndsWith("wv_content WebView url=" + _shop.Url + "/greenfield/register-app", replies[3]);
        Assert.Contains("dialog: Registration successful.", replies[4]);
        Assert.Contains("finished LoginActivity", replies[8]);
    }

    [Fact]
    public void EditedCardIsSavedWithItsNewExpiryThenDeletedFromItsForm()
    {
        // The sign-in steps come first, so the account's first card is opened, given a security
        // code and a new expiry, saved, opened again and deleted.
        var replies = Replies(Run(_shop.Url, AsCustomer(
            "tap btnUserMenu", "item lstUserMenu 0", "tap btnCreditDebitCards", "item gridCards 0", "type etSecurityCode 123",
            "item spnExpireMonth 1", "item spnExpireYear 2", "tap btnSave", "screen", "item gridCards 0", "tap btnDelete", "screen")));

        // Month item 1 and year item 2 must read as month 1 and next year; the number is masked
        // down to its last four digits.
        Assert.Contains($"txtCardNumber TextView \"************1111 1/{DateTime.Today.Year + 1}\"", replies[14]);
        // The dump after Delete is back on Manage Cards with neither a card row nor the new-card
        // form left.
        var deleted = replies[17];
        Assert.Contains("txtTitle TextView \"Manage Cards\"", deleted);
        Assert.DoesNotContain("txtCardNumber", deleted);
        Assert.DoesNotContain("newCardFragment", deleted);
    }

    [Fact]
    public void SelectingTheSecondStoreListsItsOwnAssortment()
    {
        // User menu item 2 opens the store choice, and btnStoreName 1 picks the second store
        // before the same Dairy path is opened.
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
            // A second start of the app on the same server; its whole output is kept unsplit, so
            // the asserts search all of it.
            var restart = Run(shop.Url, "screen");

            Assert.Contains("started SettingsActivity", replies[7]);
            Assert.Contains("dialog: Success saved.", replies[9]);
            Assert.Contains("dialog: Update required", restart);
            Assert.DoesNotContain("started MainActivity", restart);
        }
        finally
        {
            // Runs even when an assertion fails, so the server the test created is always
            // disposed.
            await shop.DisposeAsync();
        }
    }

    [Fact]
    public void PasswordRecoveryRefusesAnUnknownEmailAndSendsToAKnownOne()
    {
        // The unknown address is refused first, OK closes that dialog, and the same field then
        // takes a known address.
        var replies = Replies(Run(_shop.Url, "tap btnUserMenu", "item lstUserMenu 0", "tap btnResetPassword",
            "type etEmail nobody@example.com", "tap btnRecover", "dialog OK", "type etEmail customer@example.com", "tap btnRecover"));

        Assert.Contains("started PasswordRecoveryActivity", replies[3]);
        Assert.Contains("dialog: Email not found. [OK]", replies[5]);
        Assert.Contains("dialog: Email with instructions has been sent to you. [OK]", replies[8]);
    }

    [Fact]
    public async Task ProfileRefusesAnEmptyLastNameSavesTheNameAndADeletedAccountCannotSignIn()
    {
        // The trailing space in "type etLastName " leaves the field empty, so the first Save is
        // refused. The second Save stores the new values, which a fresh visit to the account page
        // must show. Deleting the account is then confirmed, and signing in with the old
        // credentials is tried.
        var replies = await OnAServerOfTheirOwn(AsCustomer(
            "tap btnUserMenu", "item lstUserMenu 0", "type etLastName ", "tap btnSave", "screen",
            "type etFirstName Janet", "type etLastName Doerr", "type etCity Brooklyn", "tap btnSave", "dialog OK", "back", "tap btnUserMenu", "item lstUserMenu 0", "screen",
            "tap btnDeleteAccount", "dialog CONFIRM", "tap btnUserMenu", "item lstUserMenu 0",
            "type etTxtEmail customer@example.com", "type etPassword customer123", "tap btnLogin", "screen"));

        Assert.Contains("etLastName EditText hint=\"Last name\" error=\"Enter your lastname\"", replies[10]);
        Assert.Contains("dialog: Saved [OK]", replies[14]);
        Assert.Contains("etFirstName EditText \"Janet\"", replies[19]);
        Assert.Contains("etLastName EditText \"Doerr\"", replies[19]);
        Assert.Contains("etCity EditText \"Brooklyn\"", replies[19]);
        // The country spinner keeps its first entry, since the test never changes it.
        Assert.Contains("spnCountry Spinner selected=0\n            *[0] TextView \"United States\"", replies[19]);
        Assert.Contains("finished MyAccountActivity", replies[21]);
        Assert.Contains("started LoginActivity", replies[23]);
        Assert.Contains("txtError TextView \"The user name or password is incorrect.\"", replies[27]);
    }

    [Fact]
    public async Task SubscriptionBoughtAtCheckoutIsCancelledAndRenewed()
    {
        // The account first has no subscription. A checkout with rbSubscription 0 buys one, and
        // btnUpdateSubscription is then tapped twice with a dump after each tap.
        var replies = await OnAServerOfTheirOwn(AsCustomer(
            "tap btnUserMenu", "item lstUserMenu 0", "tap btnViewSubscription", "screen", "back", "item gridCatalog 2", "item gridCatalog 1", "tap btnAddToCart 0",
            BookFirstOpenDay(), "tap btnAddToCart 0", "tap btnAddToCart 0", "tap btnAddToCart 0", "tap btnCart", "tap btn_checkout", "check rbSubscription 0",
            CheckoutContinue, "tap btnContinue", "tap btnSavePaymentInformation", "item ConfirmOrderSpnOption 1", "tap ConfirmOrderBtnPlaceOrder", "dialog No, Thanks",
            "tap btnContinue", "tap btnUserMenu", "item lstUserMenu 0", "tap btnViewSubscription", "screen", "tap btnUpdateSubscription", "screen",
            "tap btnUpdateSubscription", "screen"));

        Assert.Contains("txtNoSubscriptions TextView \"You have no subscriptions.\"", replies[9]);
        // Read from the end, so these indices do not depend on how many replies the earlier steps
        // give: ^6 is the subscription as bought, ^4 is after the first update tap and ^2 is after
        // the second.
        var bought = replies[^6];
        Assert.Contains("txtSubscriptionTypeValue TextView \"Free Delivery Monthly\"", bought);
        Assert.Contains("txtSubscriptionStatusValue TextView \"Active\"", bought);
        // AddMonths(1) keeps the day unless the next month is shorter, in which case it falls to
        // that month's last day; the invariant culture keeps the slashes whatever the machine's
        // culture.
        Assert.Contains($"txtSubscriptionExpireOnValue TextView \"{DateTime.Today.AddMonths(1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)}\"", bought);
        Assert.Contains("btnUpdateSubscription Button \"Cancel Subscription\"", bought);
        Assert.Contains("txtSubscriptionStatusValue TextView \"Active, will not renew\"", replies[^4]);
        Assert.Contains("btnUpdateSubscription Button \"Renew Subscription\"", replies[^4]);
        Assert.Contains("txtSubscriptionStatusValue TextView \"Active\"", replies[^2]);
        Assert.Contains("btnUpdateSubscription Button \"Cancel Subscription\"", replies[^2]);
    }

    [Fact]
    public void DiagnosticsTestErrorIsShownAndRecordedByTheServer()
    {
        var replies = Replies(Run(_shop.Url, "tap btnUserMenu", "item lstUserMenu 10", "tap btnSendTestError", "screen"));

        Assert.Contains("dialog: Error | Test error in app settings page! [OK]", replies[3]);
        // The error number is matched as any run of digits, since it depends on what the server
        // has recorded before.
        Assert.Matches("txtErrorResult TextView \"\\{\"Success\":true,\"Message\":\"Error #[0-9]+ recorded.\"", replies[4]);
    }
}
