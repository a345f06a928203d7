/*
 * Callback reporting a checked change by attribute position, item position and new state.
 */
namespace QUARENEX.Mobiles.Android.Adapters
{
    public interface OnCheckedChangeListener
    {
        void OnCheckedChanged(int attributePostion, int itemPosition, bool isChecked);
    }
}
