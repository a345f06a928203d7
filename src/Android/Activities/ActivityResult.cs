namespace QUARENEX.Mobiles.Android.Activities
{
    /// <summary>
    /// Request codes of screens started for a result; DeliverOn is the code CartActivity answers
    /// by refreshing the cart.
    /// </summary>
    public enum ActivityResult
    {
        DeliverOn = CartActivity.NORMAL_DELIVERON_REQUEST_CODE
    }
}
