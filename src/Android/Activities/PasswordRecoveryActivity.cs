/*
 * Collects an email address, checks it locally, and sends it to the shared MyAccountViewModel for
 * password recovery. The check rejects an empty field and text that fails Android's email pattern,
 * marking the field with an error message and background. A non-null result from the view model is
 * shown in a dialog, a null one as a generic error, and any exception as an error dialog.
 */
using System;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(
        Theme = "@style/AppTheme.MainGF",
        Label = "",
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
		ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
	public class PasswordRecoveryActivity : BaseActivity
	{
		#region Properties

		private MyAccountViewModel _accountViewModel;

		EditText etEmail;
		Button btnRecover;
		ImageButton btnBack;

		#endregion

		#region Ctor, OnCreate

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.password_recovery_activity);
			// Taken before initControls so the recover handler always has the view model ready.
			_accountViewModel = MyAccountViewModel.Instance;

			initControls();
		}

		private void initControls()
		{
			etEmail = FindViewById<EditText>(Resource.Id.etEmail);

			btnRecover = FindViewById<Button>(Resource.Id.btnRecover);
			btnRecover.Click += BtnRecover_Click;

			btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
			btnBack.Click += BtnBack_Click;
		}
		#endregion Ctor, OnCreate

		#region OnClick

		/// <summary>
		/// async void, so only exceptions thrown inside the try block reach the error dialog.
		/// </summary>
		private async void BtnRecover_Click(object sender, EventArgs e)
		{
			try
			{
				string email = etEmail.Text;

				// Whitespace such as " " passes this check but then fails the email pattern below.
				if (string.IsNullOrEmpty(email))
				{
					// The error text and background are set here and are not cleared by later
					// successful submissions in this class.
					etEmail.Error = "Enter email";
					etEmail.SetBackgroundResource(Resource.Drawable.txt_error);
					return;
				}

				if (!global::Android.Util.Patterns.EmailAddress.Matcher(email).Matches())
				{
					etEmail.Error = "Wrong email";
					etEmail.SetBackgroundResource(Resource.Drawable.txt_error);
					return;
				}
				string result;
				result = await _accountViewModel.PasswordRecovery(email);
				// Any non-null result, including an empty string, is shown as the dialog text.
				if (result != null)
					DialogHelper.ShowNormalDialog(this, result);
				else
					DialogHelper.ShowNormalDialog(this, "Password Recovery Error");

			}
			catch (Exception ex)
			{
				DialogHelper.ShowErrorDialog(this, this, ex, "PasswordRecoveryActivity.BtnRecover_Click");
			}
		}
		private void BtnBack_Click(object sender, EventArgs e)
		{
			this.Finish();
		}
		#endregion OnClick
	}
}
