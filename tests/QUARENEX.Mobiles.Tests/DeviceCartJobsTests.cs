/*
 * Checks cart and order jobs on the device: a coupon below its minimum, adding the cart to the
 * last order, updating a placed order, the rating prompt and the admin's store account, each
 * judged by the text of chosen replies from DeviceRunner. AfterAnOrder puts one placed order in
 * front of a test's own commands, and the tests that change orders or ratings run through
 * OnAServerOfTheirOwn. The coupon test uses the class fixture's shared server.
 */
using Xunit;
using static QUARENEX.Mobiles.Tests.DeviceRunner;

namespace QUARENEX.Mobiles.Tests;

/// <summary>The cart's coupon, the changes to a placed order, the rating prompt and the store account, on the device.</summary>
public class DeviceCartJobsTests : IClassFixture<ShopServerFixture>
{
    /// <summary>
    /// Shared by this class's tests through xUnit's class fixture.
    /// </summary>
    readonly ShopServerFixture _shop;

    public DeviceCartJobsTests(ShopServerFixture shop) => _shop = shop;

    /// <summary>
    /// The customer signs in and orders three Almond Milk for delivery on the first open day, 9am-12pm, as order #1003
    /// (replies 1 to 25), then the commands follow on the main screen.
    /// </summary>
    static string[] AfterAnOrder(params string[] commands) => AsCustomer(new[]
    {
        "item gridCatalog 2", "item gridCatalog 1", "tap btnAddToCart 2", BookFirstOpenDay(),
        "tap btnAddToCart 2", "tap btnAddToCart 2", "tap btnAddToCart 2", "tap btnCart", "tap btn_checkout", CheckoutContinue, "tap btnContinue",
        "tap btnSavePaymentInformation", "item ConfirmOrderSpnOption 1", "tap ConfirmOrderBtnPlaceOrder", "dialog No, Thanks", "tap btnContinue",
    }.Concat(commands).ToArray());

    [Fact]
    public void ACouponUnderItsMinimumIsRefusedWithTheReasonShownAndAnItemOpensItsProduct()
    {
        // The coupon is applied to a single gallon, so the subtotal is under its minimum and the
        // reason is shown with no remove button. Two quantity taps follow, and then tapping the
        // item's name leaves the cart for the product page.
        var replies = Replies(Run(_shop.Url, AsCustomer(
            "item gridCatalog 2", "item gridCatalog 1", "tap btnAddToCart 0", BookFirstOpenDay(),
            "tap btnAddToCart 0", "tap btnCart", "type et_coupon FIVEOFF", "tap btn_apply", "screen", "tap btnAddQty 0", "tap btnAddQty 0",
            "screen", "tap txtProductName 0", "screen")));

        var cart = replies[17];
        Assert.Contains("txt_deliver_on_value TextView \"", cart);
        Assert.Contains("txtProductName TextView \"Whole Milk Gallon\"", cart);
        Assert.Contains("txt_coupon_status TextView \"Coupon FIVEOFF needs a subtotal of $40.00.\"", cart);
        Assert.DoesNotContain("btn_remove", cart);
        // Three gallons' quantity is sent from the UI thread, and the cart it brings back passes the minimum.
        Assert.Contains("txt_total_price TextView \"$12.87\"\n        btn_checkout Button \"Checkout\"\n", replies[20]);
        Assert.Contains("finished CartActivity", replies[21]);
        var product = replies[22];
        Assert.Contains("txtName TextView \"Milk\"", product);
        Assert.Contains("txtDescription TextView \"Fresh whole milk, one gallon.\"", product);
    }

    [Fact]
    public async Task AddingTheCartToTheLastOrderPutsItsProductsInThatOrderAtItsTime()
    {
        // With order #1003 placed, a 2% half gallon is added and btn_add_to_last_order puts the
        // cart into that order; the detail must hold both products and keep the order's 9am-12pm
        // slot.
        var replies = await OnAServerOfTheirOwn(AfterAnOrder(
            "item gridCatalog 2", "item gridCatalog 1", "tap btnAddToCart 1", BookFirstOpenDay(1),
            "tap btnAddToCart 1", "tap btnCart", "tap btn_add_to_last_order", "tap btnDetail", "screen"));

        Assert.Contains("started OrderUpdatedActivity", replies[35]);
        var detail = replies[37];
        Assert.Contains("txt_orderId TextView \"1003\"", detail);
        Assert.Contains("order_cell_name TextView \"2% Milk Half Gallon\"", detail);
        Assert.Contains("order_cell_name TextView \"Almond Milk\"", detail);
        Assert.Contains(" 9am-12pm\"", detail);
        Assert.DoesNotContain("txt_shopper_tip", detail);
        Assert.DoesNotContain("txt_storeAccountTotal", detail);
    }

    [Fact]
    public async Task UpdatingADeliveryOrderAfterBookingAPickupSaysDeliverAndSavesTheOrder()
    {
        // A pickup booking is made before the delivery order is opened for update, so the cart's
        // title must still say it delivers.
        var replies = await OnAServerOfTheirOwn(AfterAnOrder(
            "item gridCatalog 2", "item gridCatalog 1", "tap btnAddToCart 2", "tap btnPickupAddress", BookFirstOpenDay(),
            "tap btnUserMenu", "item lstUserMenu 0", "tap btnYourOrders", "item lstOrders 0", "tap btn_update", "screen",
            "tap btn_update_order"));

        Assert.Contains("started CartActivity", replies[38]);
        var cart = replies[39];
        // The expected title depends on whether the first open day is tomorrow, so the test holds
        // on any day it runs.
        Assert.Contains($"txt_deliver_title TextView \"{(FirstOpenDay == DateTime.Today.AddDays(1) ? "Deliver Tomorrow:" : "Deliver on:")}\"", cart);
        Assert.Contains("btn_update_order Button \"Update Order\"\n", cart);
        Assert.Contains("started OrderUpdatedActivity", replies[40]);
    }

    [Fact]
    public async Task ThirdOrderAsksForARatingThatOpensTheStorePageAndIsNotAskedAgain()
    {
        // One checkout, run twice: the second copy swaps btn_checkout for btn_checkout2.
        var order = new[]
        {
            "item gridCatalog 2", "item gridCatalog 1", "tap btnAddToCart 2", BookFirstOpenDay(), "tap btnAddToCart 2", "tap btnAddToCart 2", "tap btnAddToCart 2",
            "tap btnCart", "tap btn_checkout", CheckoutContinue, "tap btnContinue", "tap btnSavePaymentInformation", "item ConfirmOrderSpnOption 1",
            "tap ConfirmOrderBtnPlaceOrder",
        };
        // With order #1003 in the cart's last order, the cart checks out through its second button.
        var replies = await OnAServerOfTheirOwn(AsCustomer(order.Append("dialog Rate Now").Append("tap btnContinue")
            .Concat(order.Select(command => command == "tap btn_checkout" ? "tap btn_checkout2" : command))
            .Concat(new[] { "tap btnContinue", "tap btnSearch", "tap btnScan", "scan 0123456789" }).ToArray()));

        Assert.Contains("started OrderPlacedActivity\ndialog", replies[23]);
        Assert.Contains("sent to another app: android.intent.action.VIEW market://details?id=", replies[24]);
        Assert.Contains("started OrderPlacedActivity", replies[43]);
        Assert.DoesNotContain("dialog", replies[43]);
        // The catalog, made anew after each order, still answers a scan.
        Assert.Contains("dialog: Product not found", replies[^2]);
    }

    [Fact]
    public async Task AdminsOrderIsChargedToTheStoreAccountWhoseBalanceShowsIt()
    {
        // The admin signs in with their own credentials and enters a card at checkout, yet the
        // balance must show the order's charge of $15.46 against the store account.
        var replies = await OnAServerOfTheirOwn(
            "tap btnUserMenu", "item lstUserMenu 0", "type etTxtEmail admin@example.com", "type etPassword admin123", "tap btnLogin",
            "item gridCatalog 2", "item gridCatalog 1", "tap btnAddToCart 2", BookFirstOpenDay(), "tap btnAddToCart 2", "tap btnAddToCart 2", "tap btnAddToCart 2",
            "tap btnCart", "tap btn_checkout", CheckoutContinue, "tap btnContinue", "type etCardNumber 4111111111111111", "type etCardHolderName Adam Admin",
            "item spnExpireMonth 12", "item spnExpireYear 5", "type etSecurityCode 123", "tap btnSavePaymentInformation", "item ConfirmOrderSpnOption 1",
            "tap ConfirmOrderBtnPlaceOrder", "tap btnContinue", "tap btnUserMenu", "item lstUserMenu 0", "tap btnStoreAccount", "screen");

        // The admin's first order: no rating prompt before the third.
        Assert.DoesNotContain("dialog", replies[28]);
        var account = replies[33];
        Assert.Contains("txtBalance TextView \"Balance: -$15.46\"", account);
        Assert.Contains("txtCreditLimit TextView \"Credit limit: $500.00 (since ", account);
        Assert.Contains(" Order charge -$15.46, order #1003\"", account);
    }
}
