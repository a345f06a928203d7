using QUARENEX.Mobiles.Infrastructure;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Utils;
using Xunit;

namespace QUARENEX.Mobiles.Tests;

public class MappingTests
{
    [Fact]
    public void ServerProductMapsOntoTheListItem()
    {
        MapperConfiguration.Configure();

        var item = ExpressMapper.Mapper.Map<sPM, ProductListItemModel>(new sPM
        {
            Id = 7, SPId = 70, N = "Gala apples", iU = "images/apple.png", P = "$2.49", P_v = 2.49m, CQ = 3, iW = true, SP = true, CN = "Fruit"
        });

        Assert.Equal(7, item.Id);
        Assert.Equal(70, item.StoreProductId);
        Assert.Equal("Gala apples", item.Name);
        Assert.Equal("images/apple.png", item.ImageUrl);
        Assert.Equal(2.49m, item.PriceValue);
        Assert.Equal(3, item.CartQuantity);
        Assert.True(item.IsByWeight);
        Assert.True(item.HasSpecialPrice);
        Assert.Equal("Fruit", item.CategoryName);
    }

    [Fact]
    public void QueryParametersAreEscapedAndJoined()
    {
        var query = new QueryParametersCollection { { "q", "milk & eggs" }, { "filterMode", "000000" } };

        Assert.Equal("q=milk%20%26%20eggs&filterMode=000000", query.ToString());
    }
}
