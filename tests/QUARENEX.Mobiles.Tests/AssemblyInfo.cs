using System.Runtime.CompilerServices;
using QUARENEX.Mobiles.Store;
using Xunit;

// The app keeps its state in singletons, as on a phone, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestStart
{
    /// <summary>As the app's start does, the store client exists before any view model takes it.</summary>
    [ModuleInitializer]
    internal static void CreateStoreClient() => StoreClient.CreateInstance();
}
