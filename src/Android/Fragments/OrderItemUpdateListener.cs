/*
 * Callbacks for opening an order's detail by list position and for an awaitable order update.
 */
using QUARENEX.Mobiles.Models.DTO;
using System.Threading.Tasks;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public interface OrderItemUpdateListener
    {
        void OnOrderDetailed(int position);
        Task OnOrderUpdate(OrderDetailsModel order);
    }
}
