/*
 * Exercises StoreClient over a StubHandler, so no server is involved: the handler's recorded paths
 * show which calls went out and which the client answered from its cache or refused before
 * sending.
 */
using Newtonsoft.Json;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Store;
using Xunit;

namespace QUARENEX.Mobiles.Tests;

public class StoreClientTests
{
    /// <summary>
    /// Serializes twice: productsJson is itself a JSON string inside the outer sFilterResult, and
    /// the products get Ids from 1 in the order given.
    /// </summary>
    static string ProductPage(params string[] names) => JsonConvert.SerializeObject(new sFilterResult
    {
        hasChild = false,
        productsJson = JsonConvert.SerializeObject(names.Select((n, i) => new sPM { Id = i + 1, N = n }))
    });

    [Fact]
    public async Task ProductListIsCachedPerSearchTerm()
    {
        var handler = new StubHandler(r => ProductPage(r.RequestUri.Query.Contains("q=milk") ? "Milk" : "Bread"));
        var client = new StoreClient(handler);
        var pager = new sPagingModel { PageNumber = 1 };

        var first = await client.GetProductListAsync(pager, null, "milk");
        var again = await client.GetProductListAsync(pager, null, "milk");
        var other = await client.GetProductListAsync(pager, null, "bread");

        Assert.Equal("Milk", first.productsList.Single().N);
        Assert.Equal("Milk", again.productsList.Single().N);
        Assert.Equal("Bread", other.productsList.Single().N);
        // Three calls give two requests: the repeated milk search is served from the cache, while
        // bread, a different term, goes out.
        Assert.Equal(2, handler.Requests.Count);
        Assert.Contains("AjaxFilter/JsonProductsList", handler.Requests[0]);
    }

    [Fact]
    public async Task FilterParametersBypassTheCacheButCategoriesDoNot()
    {
        var handler = new StubHandler(r => ProductPage("Apple"));
        var client = new StoreClient(handler);
        var pager = new sPagingModel { PageNumber = 1 };
        var category = new AjaxFilterParameters { new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Category, Value1 = 3 } };
        // Both lists carry the same Value1 and differ only in Type, so the request count alone
        // shows how the client treats each type.
        var filter = new AjaxFilterParameters { new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Filter, Value1 = 3 } };

        await client.GetProductListAsync(pager, category);
        await client.GetProductListAsync(pager, category);
        Assert.Single(handler.Requests);

        await client.GetProductListAsync(pager, filter);
        await client.GetProductListAsync(pager, filter);
        // The category call is cached after its first request, while each filter call goes out,
        // giving one plus two requests.
        Assert.Equal(3, handler.Requests.Count);
    }

    [Fact]
    public async Task CardTokenRequestToThePaymentHostCarriesNoSignInHeader()
    {
        // Starts non-null, so the Null check passes only if a request reached the payment host and
        // carried no Authorization header.
        string sent = "none yet";
        var handler = new StubHandler(r =>
        {
            if (r.RequestUri.Host == new Uri(ApiUrl.iFieldsBaseUrl).Host) sent = r.Headers.Authorization?.ToString();
            return "{\"access_token\":\"t1\"}";
        });
        var client = new StoreClient(handler);

        await client.SignIn("customer@example.com", "customer123");
        await client.RequestTokenFromIFieldsAsync("{}");

        Assert.Null(sent);
    }

    [Fact]
    public async Task FailureRaisesOnErrorAndReturnsNull()
    {
        var handler = new StubHandler(r => "{}");
        var client = new StoreClient(handler);
        string label = null;
        client.OnError += (ex, methodName) => label = methodName;

        var result = await client.GetCategoriesAsync(null);

        Assert.Null(result);
        Assert.Equal("StoreClient.GetCategoriesAsync", label);
        // With a null argument the call fails before any request is sent, so the stub's answer is
        // never used.
        Assert.Empty(handler.Requests);
    }
}
