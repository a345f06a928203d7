/*
 * Callback that receives the chosen shipping rate computation method's system name.
 */
namespace QUARENEX.Mobiles.Android.Activities
{
    public interface ISelectShippingMethodListener
    {
        void OnSelectedMethod(string shippingRateComputationMethodSystemName);
    }
}
