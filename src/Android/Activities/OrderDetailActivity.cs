/*
 * Shows one order's details by passing the OrderId extra to the order detail fragment in the
 * layout, and closes when the back button is tapped.
 */
using System;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Android.Activities;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(
        Theme = "@style/AppTheme.MainGF",
        Label = "",
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
		ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
	public class OrderDetailActivity : BaseActivity
	{
		#region Properties

		ImageButton btnBack;
		QUARENEX.Mobiles.Android.Fragments.OrderDetailFragment orderDetailFragment;

		#endregion

		#region Ctor, OnCreate

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.order_detail_activity);
			initControls();
		}
		private void initControls()
		{
			// A missing extra gives 0, which is still passed on to SyncData.
			int orderId = Intent.GetIntExtra("OrderId", 0);

			// There is no try block here, so a missing or differently typed fragment makes the
			// next line throw out of OnCreate.
			orderDetailFragment = SupportFragmentManager.FindFragmentById(Resource.Id.order_detail_fragment) as QUARENEX.Mobiles.Android.Fragments.OrderDetailFragment;
			orderDetailFragment.SyncData(orderId);

			btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
			btnBack.Click += BtnBack_Click;
		}
		#endregion

		#region On Back
		private void BtnBack_Click(object sender, EventArgs e)
		{
			// Only finishes this screen, returning to whatever activity sits below it.
			this.Finish();
		}
		#endregion
	}
}
