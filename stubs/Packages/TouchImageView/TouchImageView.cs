// Stand-in for the TouchImageView binding (Com.Ortiz.Touchview): the app only imports its namespace.
namespace Com.Ortiz.Touchview
{
    sealed class NamespaceMarker
    {
    }
}
