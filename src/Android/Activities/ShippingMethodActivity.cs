/*
 * Shows shipping methods for one address by passing the AddressId extra to the shipping method
 * fragment in the layout; the back button finishes the screen.
 */
using System;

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
	public class ShippingMethodActivity : BaseActivity
	{
		#region Properties

		ImageButton btnBack;
		ShippingMethodFragment shippingMethodFragment;

		#endregion

		#region Ctor, OnCreate

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.shipping_method_activity);
			initControls();
		}

		private void initControls()
		{
			// A missing extra gives 0, which is still passed to SyncData.
			int addressId = Intent.GetIntExtra("AddressId", 0);

			// No try block surrounds this, so a missing or differently typed fragment throws out
			// of OnCreate on the next line.
			shippingMethodFragment = SupportFragmentManager.FindFragmentById(Resource.Id.shipping_method_fragment) as ShippingMethodFragment;
			shippingMethodFragment.SyncData(addressId);

			btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
			btnBack.Click += BtnBack_Click;
		}
		#endregion

		#region On Back
		private void BtnBack_Click(object sender, EventArgs e)
		{
			// Only finishes this activity; no result is set for the caller.
			this.Finish();
		}
		#endregion
	}
}
