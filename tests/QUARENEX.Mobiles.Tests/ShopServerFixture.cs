using Microsoft.AspNetCore.Builder;
using QUARENEX.Mobiles.Infrastructure;
using QUARENEX.Mobiles.Store;
using ShopServer;
using Xunit;

namespace QUARENEX.Mobiles.Tests;

/// <summary>A ShopServer of its own, in-process on a free loopback port, with its seeded state.</summary>
public class ShopServerFixture : IAsyncLifetime
{
    public WebApplication Server { get; private set; }
    public string Url { get; private set; }

    public virtual async Task InitializeAsync()
    {
        Server = ShopServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
        await Server.StartAsync();
        Url = Server.Urls.First() + "/";
    }

    public async Task DisposeAsync() => await Server.StopAsync();
}

/// <summary>The server the in-process app talks to: the app's Custom server setting points at it.</summary>
public sealed class AppShopServerFixture : ShopServerFixture
{
    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        LocalStorage.Instance.ServerType = ServerType.Custom;
        LocalStorage.Instance.CustomServerUrl = Url;
        MapperConfiguration.Configure();
    }
}

[CollectionDefinition("shop")]
public class ShopCollection : ICollectionFixture<AppShopServerFixture>
{
}
