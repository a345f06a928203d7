using Microsoft.AspNetCore.Builder;
using QUARENEX.Mobiles.Infrastructure;
using QUARENEX.Mobiles.Store;
using ShopServer;
using Xunit;

namespace QUARENEX.Mobiles.Tests;

/// <summary>ShopServer in-process on a free loopback port, with the app's Custom server setting pointed at it.</summary>
public sealed class ShopServerFixture : IAsyncLifetime
{
    public WebApplication Server { get; private set; }
    public string Url { get; private set; }

    public async Task InitializeAsync()
    {
        Server = ShopServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
        await Server.StartAsync();
        Url = Server.Urls.First() + "/";
        LocalStorage.Instance.ServerType = ServerType.Custom;
        LocalStorage.Instance.CustomServerUrl = Url;
        StoreClient.CreateInstance();
        MapperConfiguration.Configure();
    }

    public async Task DisposeAsync() => await Server.StopAsync();
}

[CollectionDefinition("shop")]
public class ShopCollection : ICollectionFixture<ShopServerFixture>
{
}
