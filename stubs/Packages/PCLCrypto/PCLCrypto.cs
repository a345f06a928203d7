// Stand-in for PCLCrypto: the app only imports its namespace.
namespace PCLCrypto
{
    sealed class NamespaceMarker
    {
    }
}
