/*
 * Checks the cart price rules of PriceCalculationService on carts built in memory. It covers
 * special prices held to whole packages or to a unit limit, the minimum subtotal, and the minimum
 * spend on items that are not specials.
 */
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.PriceCalculation;
using Xunit;

namespace QUARENEX.Mobiles.Tests;

public class CartRulesTests
{
    static ClientShoppingCartRenderModel Cart(decimal minSubtotal, decimal minNonSpecials, params ClientShoppingCartItem[] items)
    {
        var model = new ClientShoppingCartRenderModel();
        model.cart.MinSubtotal = minSubtotal;
        model.cart.MinNonSpecialsAmount = minNonSpecials;
        foreach (var item in items)
            model.cart.cartItems.Add(item);
        return model;
    }

    [Fact]
    public void SpecialPriceCoversWholePackagesUpToTheLimit()
    {
        var packs = new ClientShoppingCartItem { quantity = 5, unitReguliarPrice = 3m, unitSpecialPrice = 2.5m, specialPackageSize = 2 };
        var limited = new ClientShoppingCartItem { quantity = 4, unitReguliarPrice = 2m, unitSpecialPrice = 1m, specialsPriceLimit = 1 };

        var summary = new PriceCalculationService(Cart(0, 0, packs, limited)).Calculate();

        // 13 = two whole packages of 2 at 2.5 (10) plus the fifth unit at the regular 3. 7 = one
        // unit at the special 1 within the limit plus three units at 2. 13 + 7 = 20.
        Assert.Equal(13m, packs.itemCalculationModel.Subtotal);
        Assert.True(packs.itemCalculationModel.IsSpecialPriceApplied);
        Assert.Equal(7m, limited.itemCalculationModel.Subtotal);
        Assert.Equal(20m, summary.CartSubtotal);
    }

    [Fact]
    public void MinimumSubtotalAndNonSpecialsMinimumGateTheOrder()
    {
        var regular = new ClientShoppingCartItem { quantity = 2, unitReguliarPrice = 4m };
        var special = new ClientShoppingCartItem { quantity = 1, unitReguliarPrice = 5m, unitSpecialPrice = 3m };

        Assert.False(new PriceCalculationService(Cart(10m, 0, regular)).HasMinSubtotal);
        Assert.True(new PriceCalculationService(Cart(8m, 0, regular)).HasMinSubtotal);

        var withSpecial = Cart(8m, 10m, regular, special);
        var summary = new PriceCalculationService(withSpecial).Calculate();
        Assert.True(summary.isMoreSpecialsRequired);
        // The regular items come to 2 × 4 = 8, which is 2 short of the 10 minimum for
        // non-specials. That shortfall fails HasMinSubtotal even though 8 + 3 = 11 clears the
        // minimum of 8.
        Assert.Equal(2m, summary.MoreSpecialsRequired);
        Assert.False(new PriceCalculationService(withSpecial).HasMinSubtotal);

        withSpecial.IgnoreMinSubtotal = true;
        Assert.True(new PriceCalculationService(withSpecial).HasMinSubtotal);
    }
}
