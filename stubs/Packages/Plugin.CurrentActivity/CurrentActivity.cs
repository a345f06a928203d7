// Stand-in for Plugin.CurrentActivity: the app only imports its namespace.
namespace Plugin.CurrentActivity
{
    sealed class NamespaceMarker
    {
    }
}
