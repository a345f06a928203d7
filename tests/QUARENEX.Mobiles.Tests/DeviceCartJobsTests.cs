using Xunit;
using static QUARENEX.Mobiles.Tests.DeviceRunner;

namespace QUARENEX.Mobiles.Tests;

/// <summary>The cart's jobs on the device.</summary>
public class DeviceCartJobsTests : IClassFixture<ShopServerFixture>
{
    readonly ShopServerFixture _shop;

    public DeviceCartJobsTests(ShopServerFixture shop) => _shop = shop;

    [Fact]
    public void ACouponUnderItsMinimumIsRefusedWithTheReasonShown()
    {
        var replies = Replies(Run(_shop.Url, AsCustomer(
            "item gridCatalog 2", "item gridCatalog 1", "tap btnAddToCart 0", "item recDeliverDate 1", "item gridTimeSlot 0", "tap btnSave",
            "tap btnAddToCart 0", "tap btnCart", "type et_coupon FIVEOFF", "tap btn_apply", "screen")));

        var cart = replies[16];
        Assert.Contains("txt_coupon_status TextView \"Coupon FIVEOFF needs a subtotal of $40.00.\"", cart);
        Assert.DoesNotContain("btn_remove", cart);
    }
}
