/*
 * Shows the register layout and wires only its back button, which finishes the screen; this class
 * adds no other behaviour.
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
	public class RegisterActivity : BaseActivity
	{
		#region Properties

		ImageButton btnBack;

		#endregion

		#region Ctor, OnCreate

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.register_activity);
			initControls();
		}

		private void initControls()
		{
			btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
			btnBack.Click += BtnBack_Click;
		}
		#endregion

		#region Back
		private void BtnBack_Click(object sender, EventArgs e)
		{
			// Closes the screen without setting a result for the caller.
			this.Finish();
		}
		#endregion
	}
}
