/*
 * Displays the order-placed layout; initControls has no body, so this class wires no views or
 * handlers.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using QUARENEX.Mobiles.Android.Custom;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(
        Theme = "@style/AppTheme.MainGF",
        Label = "",
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
		ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
	public class OrderPlacedActivity : BaseActivity
	{
		#region Ctor, OnCreate

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.order_placed_activity);
			initControls();
        }

        /// <summary>
        /// Called from OnCreate after the content view is set; it has an empty body.
        /// </summary>
        private void initControls()
        {
        }
        #endregion
    }
}
