/*
 * Drives the app on a device through the signed-in customer's order jobs and through the
 * information, settings and contact pages, then checks the text carried by the reply to each step.
 * Each test passes a list of step commands to the DeviceRunner helpers and asserts on the reply at
 * a fixed index, so adding or removing a step shifts every later index. The tests that place,
 * cancel or rename an order run through OnAServerOfTheirOwn. The others share the class fixture's
 * server at _shop.Url.
 */
using Xunit;
using static QUARENEX.Mobiles.Tests.DeviceRunner;

namespace QUARENEX.Mobiles.Tests;

/// <summary>The signed-in customer's jobs after the cart, and the information and settings pages, on the device.</summary>
public class DeviceAccountJobsTests : IClassFixture<ShopServerFixture>
{
    /// <summary>
    /// Through IClassFixture the fixture is created once and shared by every test of the class, and
    /// xUnit fixes no order among them. So whatever one test leaves on this server, such as a sent
    /// chat message, can be seen by the tests that follow.
    /// </summary>
    readonly ShopServerFixture _shop;

    public DeviceAccountJobsTests(ShopServerFixture shop) => _shop = shop;

    [Fact]
    public async Task CheckoutFromTheCartPlacesTheOrderWhichTheCustomerThenCancels()
    {
        // The indices asserted below follow this exact list, including whatever BookFirstOpenDay()
        // and CheckoutContinue contribute, so any change to the list means recounting them.
        var replies = await OnAServerOfTheirOwn(AsCustomer(
            "item gridCatalog 2", "item gridCatalog 1", "tap btnAddToCart 0", BookFirstOpenDay(),
            "tap btnAddToCart 0", "tap btnHome", "item gridCatalog 3", "tap btnAddToCart 1", "tap btnHome", "item gridCatalog 2", "item gridCatalog 1",
            "tap btnAddToCart 1", "tap btnCart", "tap btn_checkout", "tap btn_change", "item spnAddress 2", CheckoutContinue,
            "tap btnContinue", "tap btnSavePaymentInformation", "item ConfirmOrderSpnOption 1", "tap ConfirmOrderBtnPlaceOrder", "screen",
            "dialog No, Thanks", "tap btnDetail", "tap btn_cancel", "dialog YES", "screen"));

        Assert.Contains("finished LoginActivity", replies[5]);
        Assert.Contains("started DeliverOnActivity", replies[8]);
        // Joining two neighbouring replies lets the check pass whichever of them reports the
        // activity finishing; the same is done for ShippingMethodActivity below.
        Assert.Contains("finished DeliverOnActivity", replies[11] + replies[12]);
        Assert.Contains("started CheckoutActivity", replies[22]);
        Assert.Contains("started ShippingMethodActivity", replies[25] + replies[26]);
        Assert.Contains("started PaymentInformationActivity", replies[27]);
        Assert.Contains("started ConfirmOrderActivity", replies[28]);
        var placed = replies[31];
        Assert.StartsWith("screen\nOrderPlacedActivity", placed);
        // #1003 follows the #1001 and #1002 that the orders list shows. That holds only on a
        // server where no other order has been placed, which is why this test brings its own.
        Assert.Contains("Thank you! Your order #1003 has been placed for ", placed);
        Assert.Contains("btnDetail Button \"View Order\"", placed);
        Assert.Contains("started OrderDetailActivity", replies[33]);
        Assert.Contains("Are you sure you would like to cancel your order?", replies[34]);
        Assert.Contains("Order #1003 has been cancelled.", replies[35]);
        // Changed at checkout to the other saved address, the order goes there.
        Assert.Contains("txt_shippingStreet TextView \"400 W 86th St \"", replies[36]);
    }

    [Fact]
    public void YourOrdersListsTheOrdersOpensOneAndReordersItsItemsIntoTheCart()
    {
        // Reply indices here run six ahead of the listed steps: the fourth step, "screen", is
        // replies[9], and the ninth, the last "screen", is replies[14].
        var replies = Replies(Run(_shop.Url, AsCustomer(
            "tap btnUserMenu", "item lstUserMenu 0", "tap btnYourOrders", "screen", "item lstOrders 1", "screen",
            "tap btn_reorderOnly", "back", "screen")));

        // The list puts #1002 above #1001, so "item lstOrders 1" opens #1001, the order whose
        // three items are checked in the detail and then in the cart.
        Assert.Contains("[0] TextView \"Order #1002 Today's order, ", replies[9]);
        Assert.Contains("[1] TextView \"Order #1001 Last week's groceries, ", replies[9]);
        var detail = replies[11];
        Assert.Contains("txt_orderId TextView \"1001\"", detail);
        foreach (var product in new[] { "Challah", "Cheddar Cheese 8 oz", "Whole Milk Gallon" })
            Assert.Contains($"order_cell_name TextView \"{product}\"", detail);
        // replies[12] answers "tap btn_reorderOnly". The cart is captured after "back", and it
        // must hold a line for each product the detail listed.
        Assert.Contains("started CartActivity", replies[12]);
        var cart = replies[14];
        Assert.StartsWith("screen\nCartActivity", cart);
        foreach (var product in new[] { "Challah", "Cheddar Cheese 8 oz", "Whole Milk Gallon" })
            Assert.Contains($"txtProductName TextView \"{product}\"", cart);
    }

    [Fact]
    public async Task OrderNameIsSavedIntoTheListAndTheReceiptTotalsTheOrder()
    {
        var replies = await OnAServerOfTheirOwn(AsCustomer(
            "tap btnUserMenu", "item lstUserMenu 0", "tap btnYourOrders", "item lstOrders 1", "type et_name Sunday roast", "tap btn_SetName", "back", "screen",
            "item lstOrders 1", "tap btn_viewReceipt", "screen"));

        // Two steps set the name, "type et_name" and then "tap btn_SetName". After "back" it
        // replaces "Last week's groceries", the name the list test expects for #1001, at the same
        // list position.
        Assert.Contains("[1] TextView \"Order #1001 Sunday roast, ", replies[13]);
        var receipt = replies[16];
        Assert.StartsWith("screen\nReceiptActivity", receipt);
        // A receipt line runs name, quantity, unit price and line total together with no
        // separator: 2 × $5.99 = $11.98.
        Assert.Contains("Challah2 x $5.99$11.98", receipt);
        Assert.Contains("\\nSubtotal $21.26", receipt);
        // Total equals the subtotal of $21.26, so the receipt adds nothing on top of the items for
        // this order.
        Assert.Contains("\\nTotal $21.26", receipt);
    }

    [Fact]
    public async Task APickupOrderCountsItsToppingsInTheSubtotalAndKeepsItsStoreAfterTheCustomerChangesStores()
    {
        // The detail and receipt are opened only after "tap btnStoreName 1" changes the store. So
        // the street and store name asserted below must be the order's own, not the newly chosen
        // store's.
        var replies = await OnAServerOfTheirOwn(AsCustomer(
            "item gridCatalog 3", "tap btnAddToCart 0", "tap btnPickupAddress", BookFirstOpenDay(), "tap btnAddToCart 0", "check chbBtn 2", "tap btnPlus",
            "tap btnAddToCart 4", "tap btnCart", "tap btn_checkout", CheckoutContinue, "tap btnContinue", "tap btnSavePaymentInformation",
            "item ConfirmOrderSpnOption 1", "tap ConfirmOrderBtnPlaceOrder", "dialog No, Thanks", "tap btnContinue", "tap btnUserMenu", "item lstUserMenu 2",
            "tap btnStoreName 1", "tap btnUserMenu", "item lstUserMenu 0", "tap btnYourOrders", "item lstOrders 0", "screen", "tap btn_viewReceipt", "screen"));

        Assert.Contains("finished SelectStoreActivity", replies[29]);
        var detail = replies[34];
        // Total and subtotal are both $13.98, so the toppings chosen with "check chbBtn 2" sit
        // inside the subtotal and nothing is added on top for this pickup order.
        Assert.Contains("order_cell_total TextView \"$13.98\"", detail);
        Assert.Contains("txt_cart_sub_total TextView \"$13.98\"", detail);
        Assert.Contains("txt_shippingStreet TextView \"250 Park Avenue South\"", detail);
        Assert.Contains("wvReceipt WebView html=\"Greenfield Market\\nOrder #1003 ", replies[36]);
    }

    [Fact]
    public void ChatAboutAnOrderListsTheSentMessageWhenOpenedAgain()
    {
        var replies = Replies(Run(_shop.Url, AsCustomer(
            "tap btnUserMenu", "item lstUserMenu 0", "tap btnYourOrders", "item lstOrders 0", "tap btn_go_to_chat",
            "type etChatMessage Please ring the bell", "tap btnChatSend", "back", "tap btn_go_to_chat", "screen")));

        // replies[10] answers "tap btn_go_to_chat" and replies[13] answers "back", each six places
        // on from its step.
        Assert.Contains("started ChatActivity", replies[10]);
        Assert.Contains("finished ChatActivity", replies[13]);
        var chat = replies[15];
        Assert.StartsWith("screen\nChatActivity", chat);
        // The message is checked only after the chat has been left and opened again, so it must
        // survive the reopening, listed under a "You, " heading.
        Assert.Contains("chatMessages LinearLayout\n      TextView \"You, ", chat);
        Assert.Contains("TextView \"Please ring the bell\"", chat);
    }

    [Fact]
    public void AccountPagesShowTheCustomerAddressesCardsAndRefuseAWrongOldPassword()
    {
        var replies = Replies(Run(_shop.Url, AsCustomer(
            "tap btnUserMenu", "item lstUserMenu 0", "screen", "tap btnAddresses", "screen", "tap btnCreditDebitCards", "screen",
            "tap btnChangePassword", "type et_old_password wrong123", "type et_new_password newpass123",
            "type et_confirm_password newpass123", "tap btn_change_password")));

        // replies[8], [10] and [12] are the three "screen" steps, which capture the profile, the
        // addresses and then the cards; replies[17] answers the final btn_change_password tap.
        Assert.Contains("etFirstName EditText \"Jane\"", replies[8]);
        Assert.Contains("etCompanyAccountsEmail EditText \"customer@example.com\"", replies[8]);
        Assert.Contains("txtAddress TextView \"12 Park Ave, Apt 4B, New York, New York, 10001\"", replies[10]);
        Assert.Contains("txtAddress TextView \"400 W 86th St, New York, New York, 10024\"", replies[10]);
        Assert.Contains("txtCardNumber TextView \"************1111 12/2030\"", replies[12]);
        // The new and confirm passwords match, so this refusal can only come from the wrong old
        // password.
        Assert.Contains("dialog: Old password doesn't match. [OK]", replies[17]);
    }

    [Fact]
    public void FaqExpandsAQuestionToItsAnswerAndAboutUsKashrusAndDeliveryInformationShowTheirPages()
    {
        // With no AsCustomer steps, indices run one ahead of the listed steps: the first "screen"
        // is the fifth step and replies[5]. Each page is left with "back" before the menu is
        // opened again.
        var replies = Replies(Run(_shop.Url,
            "tap btnUserMenu", "item lstUserMenu 9", "item lstFaq 0", "item lstFaq 1", "screen",
            "back", "tap btnUserMenu", "item lstUserMenu 5", "screen",
            "back", "tap btnUserMenu", "item lstUserMenu 8", "screen",
            "back", "tap btnUserMenu", "item lstUserMenu 7", "screen"));

        Assert.StartsWith("screen\nFaqActivity", replies[5]);
        // Both rows are tapped. Row 1 is asserted to show its question and answer joined by a
        // newline.
        Assert.Contains("[1] TextView \"Can I change my order?\\nYes, until two hours before your delivery window.\"", replies[5]);
        Assert.StartsWith("screen\nAboutUsActivity", replies[9]);
        Assert.Contains("A family run kosher grocery serving the neighbourhood since 1987.", replies[9]);
        Assert.StartsWith("screen\nKashrusActivity", replies[13]);
        Assert.Contains("txt_content TextView \"Kashrus\\nAll products are under strict supervision.", replies[13]);
        Assert.StartsWith("screen\nDeliveryInformationActivity", replies[17]);
        Assert.Contains("txtContent WebView html=\"Delivery information\\nWe deliver Sunday to Friday in three hour windows.", replies[17]);
    }

    [Fact]
    public void SettingsShowTheCustomServerAndItsUrl()
    {
        var replies = Replies(Run(_shop.Url, "tap btnUserMenu", "item lstUserMenu 10", "screen"));

        Assert.StartsWith("screen\nSettingsActivity", replies[3]);
        // The Custom entry at [5] is asserted with the leading *, and the URL field must hold the
        // fixture's address that was passed to Run.
        Assert.Contains("*[5] TextView \"Custom\"", replies[3]);
        Assert.Contains($"edtCustomServerUrl EditText \"{_shop.Url}\"", replies[3]);
    }

    [Fact]
    public void ContactFormRefusesEmptyFieldsThenSendsTheMessage()
    {
        var replies = Replies(Run(_shop.Url,
            "tap btnUserMenu", "item lstUserMenu 6", "tap btnSubmit", "screen",
            "type etEmail guest@example.com", "type etMessage Do you sell kosher gelatin?", "tap btnSubmit", "dialog OK"));

        Assert.Contains("started ContactUsActivity", replies[2]);
        // The first submit, with both fields empty, leaves the form on screen with an error on
        // each field; the filled-in submit then brings the thank-you dialog.
        Assert.Contains("etEmail EditText hint=\"Email\" error=\"Enter email\"", replies[4]);
        Assert.Contains("etMessage EditText hint=\"Message\" error=\"Enter enquiry\"", replies[4]);
        Assert.Contains("dialog: Thank you for contacting GREENFIELD MARKET. We will get back to you as soon as possible.", replies[7]);
        Assert.Contains("finished ContactUsActivity", replies[8]);

        // A message that cannot be sent gets no thank-you, and the form stays.
        var unsent = Replies(Run("http://127.0.0.1:1/", "dialog OK", "dialog OK", "dialog OK", "tap btnUserMenu", "item lstUserMenu 3",
            "type etName Guest", "type etEmail guest@example.com", "type etMessage Do you sell kosher gelatin?", "tap btnSubmit"));
        Assert.Contains("started ContactUsActivity", unsent[5]);
        // unsent[9] answers the submit tap, the ninth step, one place on from it.
        Assert.Contains("Please check internet connection", unsent[9]);
        Assert.DoesNotContain("Thank you", unsent[9]);
    }
}
