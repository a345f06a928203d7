/*
 * Hosts the account fragment declared in the layout, configures it from the launching intent, and
 * reports back-button taps as an event instead of closing itself. initControls reads the Type,
 * ShowDetail and UpdatedOrderId extras and copies them onto the fragment, then asks the fragment
 * to switch its information view. Any exception during this setup is shown in an error dialog
 * rather than ending OnCreate.
 */
using System;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(
        Theme = "@style/AppTheme.MainGF",
        Label = "",
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
        ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MyAccountActivity : BaseActivity
    {
        #region Properties

        /// <summary>
        /// Raised on each back-button tap; the activity never calls Finish itself, so subscribers
        /// decide what back does.
        /// </summary>
        public event EventHandler OnBack;
        /// <summary>
        /// Raised only by UnBindEvent, always with a null sender and null args.
        /// </summary>
        public event EventHandler OnUnBindBack;
        ImageButton btnBack;
        QUARENEX.Mobiles.Android.Fragments.MyAccountFragment myAccountFragment;

        #endregion

        #region Ctor, OnCreate

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.my_account_activity);
            initControls();
        }
        private void initControls()
        {
            try
            {
                // Missing extras fall back to 0 and false, so a plain launch casts 0 to
                // AccountInformationType.
                int type = Intent.GetIntExtra("Type", 0);
                bool showDetail = Intent.GetBooleanExtra("ShowDetail", false);
                int updatedOrderId = Intent.GetIntExtra("UpdatedOrderId", 0);

                // The as-cast yields null if the fragment is missing or of another type; the next
                // line then throws and the catch block shows the dialog.
                myAccountFragment = SupportFragmentManager.FindFragmentById(Resource.Id.my_account_fragment) as QUARENEX.Mobiles.Android.Fragments.MyAccountFragment;
                myAccountFragment.SelectedInformationType = (QUARENEX.Mobiles.Enums.AccountInformationType)type;
                myAccountFragment.ShowSpecificOrder = showDetail;
                myAccountFragment.UpdatedOrderId = updatedOrderId;
                // Runs after all three properties are set, so the switch sees the values from the
                // intent.
                myAccountFragment.ChangeInformationFragment();

                btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
                btnBack.Click += BtnBack_Click;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "MyAccountActivity.initControls");
            }
        }
        #endregion

        #region On Back
        private void BtnBack_Click(object sender, EventArgs e)
        {
            OnBack?.Invoke(sender, e);
        }

        public void UnBindEvent()
        {
            OnUnBindBack?.Invoke(null, null);
        }
        #endregion
    }
}
