/*
 * Passes the OrderId extra from the launching intent to the order-updated fragment in the layout;
 * no back button or other control is wired here.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Fragments;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(
        Theme = "@style/AppTheme.MainGF",
        Label = "",
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
		ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
	public class OrderUpdatedActivity : BaseActivity
	{
		OrderUpdatedFragment orderUpdatedFragment;
		#region Ctor, OnCreate
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.order_updated_activity);

			initControls();
		}

		private void initControls()
		{
			int orderId = Intent.GetIntExtra("OrderId", 0);
			orderUpdatedFragment = SupportFragmentManager.FindFragmentById(Resource.Id.order_updated_fragment) as OrderUpdatedFragment;
			// Only assigns the property; unlike the order detail screen, no sync call is made, so
			// what happens with the id is left to the fragment.
			orderUpdatedFragment.OrderId = orderId;
		}
		#endregion
	}
}
