/*
 * Runs the app's own services and singleton view models against the collection's ShopServer, which
 * AppShopServerFixture set as the app's custom server. StoreClient, WorkContext, the cart and the
 * delivery view model are shared instances, so state left by one test stays for the next; each
 * test signs in itself rather than relying on the order tests run in.
 */
using System.Net;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Authorization;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using Xunit;

namespace QUARENEX.Mobiles.Tests;

/// <summary>The jobs' calls through the app's client and view models, against ShopServer.</summary>
[Collection("shop")]
public class StoreJobsTests
{
    static async Task SignIn(bool isRemember = false)
    {
        var result = await new AuthorizationService().SignInCustomer("customer@example.com", "customer123", isRemember);
        Assert.NotNull(result.Account);
    }

    /// <summary>The customer's cart on the collection's server, started fresh from the seed, is empty: nothing else here fills it.</summary>
    static async Task FillCart(int storeProductId, int qty)
    {
        await StoreClient.Instance.AddStoreProductToCartAsync(storeProductId, qty, false, "");
        await ClientShoppingCartViewModel.Instance.UpdateData();
    }

    /// <summary>
    /// Loads the customer's addresses for home delivery, then the settings for the selected
    /// address, and returns the first day having an active slot together with that slot; First
    /// throws when no day has one.
    /// </summary>
    static async Task<(DayTimeSlotsModel day, TimeSlotCellModel slot)> ChooseDelivery()
    {
        var delivery = DeliveryViewModel.Instance;
        await delivery.GetSelectShippingAddresses(CustomerDeliveryType.Delivery);
        await delivery.GetDeliverySettings(delivery.SelectedAddressId, -1);
        var day = delivery.DeliverySettingsModel.TimeSlotsPresets.First(d => d.timeSlots.Any(s => s.IsActive));
        return (day, day.timeSlots.First(s => s.IsActive));
    }

    [Fact]
    public async Task SignInLoadsTheCustomerAndRefusesAWrongPassword()
    {
        // A wrong password gives back a result with no Account and a message, not an exception.
        var refused = await new AuthorizationService().SignInCustomer("customer@example.com", "wrong", false);
        Assert.Null(refused.Account);
        Assert.False(string.IsNullOrEmpty(refused.Message));

        await SignIn();

        Assert.True(WorkContext.Instance.IsAuthenticated);
        Assert.Equal("customer@example.com", WorkContext.Instance.Customer.Email);
        Assert.NotEmpty((await StoreClient.Instance.GetAddressesAsync()).Addresses);
    }

    [Fact]
    public async Task UnauthorizedReplyIsResentOnceToTheSameAddressAfterSigningInAgain()
    {
        // Signs in with isRemember true; the stub below answers 401 to its first request only and
        // 200 with an empty array after that.
        await SignIn(true);
        var calls = 0;
        var handler = new StubHandler(r => "[]", r => ++calls == 1 ? HttpStatusCode.Unauthorized : HttpStatusCode.OK);
        var client = new StoreClient(handler);
        var unauthorized = false;
        client.OnUnauthorized += (s, e) => unauthorized = true;

        Assert.NotNull(await client.GetCategoryTreeAsync());

        // Two requests to the same path and query, with OnUnauthorized not raised, show that the
        // client handled the 401 by resending.
        Assert.Equal(2, handler.Requests.Count);
        Assert.Equal(handler.Requests[0], handler.Requests[1]);
        Assert.False(unauthorized);
    }

    [Fact]
    public async Task AddedProductsComeBackInTheCart()
    {
        await SignIn();

        await FillCart(1009, 2);
        await StoreClient.Instance.AddStoreProductToCartAsync(1012, 1, false, "");
        await ClientShoppingCartViewModel.Instance.UpdateData();

        var cart = ClientShoppingCartViewModel.Instance;
        Assert.Equal(2, cart.CartRenderModel.cart.cartItems.Single(x => x.storeProductId == 1009).quantity);
        Assert.Contains(cart.CartRenderModel.cart.cartItems, x => x.storeProductId == 1012);
        // 13.57 is the seed's subtotal for two of product 1009 and one of 1012, which holds only
        // while the cart started empty.
        Assert.Equal(13.57m, cart.summaryCalculationModel.CartSubtotal);
        // The cart groups its items into sections, here keyed Cheese then Milk.
        Assert.Equal(new[] { "Cheese", "Milk" }, cart.Sections.Keys);
        Assert.False(string.IsNullOrEmpty(await cart.ApplyDiscountCoupon("NOPE")));
        Assert.Null(cart.CartRenderModel.cart.CustomerCouponCode);
    }

    [Fact]
    public async Task DeliverySlotIsBookedForTheChosenAddress()
    {
        await SignIn();
        var (day, slot) = await ChooseDelivery();

        await DeliveryViewModel.Instance.SetDeliveryDate(day.weekNumber, day.dayOfWeek, slot.TimeSlot.Id);

        Assert.False(string.IsNullOrEmpty(DeliveryViewModel.Instance.DeliverySettingsModel.DeliveryDate));
        Assert.Equal(CustomerDeliveryType.Delivery, WorkContext.Instance.Customer.CustomerDeliveryType);

        // Passing -1 for week, day and slot clears the booking; reloading the settings from the
        // server then shows no slot selected.
        await DeliveryViewModel.Instance.SetDeliveryDate(-1, -1, -1);
        Assert.Equal(string.Empty, DeliveryViewModel.Instance.DeliverySettingsModel.DeliveryDate);
        await DeliveryViewModel.Instance.GetDeliverySettings();
        Assert.True(DeliveryViewModel.Instance.DeliverySettingsModel.selectedTimeSlotId <= 0);
    }
}
