/*
 * Shows the message for when there are no specials, in the nospecials layout, behind a loading
 * overlay. syncData either uses a fixed message, when the caller sets the IsNoProducts extra, or
 * fetches the store's specials message. It renders the text as HTML. The overlay is hidden in a
 * finally block, so it clears whether the fetch succeeds or fails.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Widget;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/AppTheme.MainGF")]
    public class NoSpecialsActivity : BaseActivity
    {
        private ImageButton btnBack;
        private TextView txtDesc;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.nospecials);
            initControls();
            syncData();
        }

        private void initControls()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack); 
            btnBack.Click += BtnClose_Click;
            txtDesc = FindViewById<TextView>(Resource.Id.txtDesc);
        }

        /// <summary>
        /// This method is async void, so the caller cannot await it. Exceptions are caught inside
        /// and shown in an error dialog.
        /// </summary>
        private async void syncData()
        {
            ShowLoadingOverlay();

            var description = string.Empty;
            try
            {
                // With IsNoProducts set, no network call is made. Any other value, or a missing
                // extra, fetches the message from StoreClient.
                if (Intent.GetBooleanExtra("IsNoProducts", false))
                {
                    description = "No specials found.";
                }
                else
                {
                    description = await StoreClient.Instance.GetSpecialsMessage();
                }

                // An empty or null message leaves the description text as the layout defines it.
                if (!string.IsNullOrEmpty(description))
                {
                    txtDesc.TextFormatted = StringHelper.GetHtml(description, null, null);
                }

            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "NoSpecialsActivity.syncData");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
