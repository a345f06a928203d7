// Stand-in for the store's web service (entry point: `dotnet run --project stubs/ShopServer -- --urls URL`).
ShopServer.ShopServerApp.Build(args).Run();
