/*
 * Callback given the chosen store id, returning a Task callers can await.
 */
using System.Threading.Tasks;

namespace QUARENEX.Mobiles.Android.Activities
{
    public interface ISelectStoreListener
    {
        Task OnSelectedStore(int storeId);
    }
}
