/*
 * Callbacks for showing an item's detail by position, opening login and opening Deliver On.
 */
using Android.App;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public interface ProductItemListener
    {
        void OnShowDetail(int position);
        void OnOpenLogin();
        void OnOpenDeliveryOn();
    }
}
