/*
 * Callbacks for a local cart item change and for a server update, which reports an error string.
 */
using QUARENEX.Mobiles.Services.Contexts;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public interface CartItemUpdateListener
    {
        void OnCartItemChanged();

        void OnServerCartItemUpdated(string error);
    }
}
