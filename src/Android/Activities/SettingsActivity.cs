/*
 * Settings and diagnostics screen. It shows build, branch and push-token details and lets the user
 * switch the backend server, either to a preset or to a custom URL that must answer first. It also
 * lets admins edit the app version numbers held on the server. Any accepted server change is
 * written to LocalStorage, then the work context is reset, the user is logged out, all activities
 * are finished and the process main window is closed. initControls is async void: controls are
 * wired before it awaits GetAppVersions, and the version fields and the OnTrackError subscription
 * come after. Two test buttons raise a handled error and an unhandled crash.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using System;
using System.Linq;
using System.Text;
using Xamarin.Facebook.Login;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(
        Theme = "@style/AppTheme.MainGF",
        Label = "",
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
        ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SettingsActivity : BaseActivity
    {
        #region Properties
        ImageButton btnBack;
        TextView txtReleaseVersion;
        TextView txtBackendBranch;
        TextView txtAppBranch;
        TextView txtPushKey;
        /// <summary>
        /// Shows the text of the sender of StoreClient's OnTrackError events.
        /// </summary>
        TextView txtErrorReuslt;
        TextView txtCurrentVersion;
        TextView txtMinVersion;
        EditText edtCustomServerUrl;
        EditText edtCurrentVersion;
        EditText edtMinVersion;
        Spinner spnServerUrl;
        Button btnSaveCustomServerUrl;
        Button btnSave;
        Button btnSendTestError;
        Button btnSendCrashError;
        LinearLayout customServerUrlLayout;

        /// <summary>
        /// Server type read from LocalStorage at start; spinner choices are compared with it.
        /// </summary>
        ServerType serverType;
        SelectListItem selectedServer;
        /// <summary>
        /// Spinner items in display order; each Value is the ServerType as an integer string, so
        /// Prod ("0") is the fifth item, not the first.
        /// </summary>
        SelectList urlList;
        /// <summary>
        /// Stays null until GetAppVersions returns, and stays null if it returns null, in which
        /// case BtnSave_Click refuses to save.
        /// </summary>
        private AppVersionsModel _versionModel;
        #endregion Properties

        #region Ctor, OnCreate

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.settings_activity);
            initControls();
        }

        protected override void OnDestroy()
        {
            // The StoreClient singleton would otherwise keep this finished screen.
            StoreClient.Instance.OnTrackError -= Instance_OnTrackError;
            base.OnDestroy();
        }

        /// <summary>
        /// Everything before the await runs during OnCreate; the rest runs when GetAppVersions
        /// completes.
        /// </summary>
        private async void initControls()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnClose_Click;

            btnSave = FindViewById<Button>(Resource.Id.btnSave);
            btnSave.Click += BtnSave_Click;

            btnSendTestError = FindViewById<Button>(Resource.Id.btnSendTestError);
            btnSendTestError.Click += btnSendTestError_Click;

            btnSendCrashError = FindViewById<Button>(Resource.Id.btnSendCrashError);
            btnSendCrashError.Click += btnSendCrashError_Click;

            txtReleaseVersion = FindViewById<TextView>(Resource.Id.txtReleaseVersion);
            txtReleaseVersion.Text = DeviceInfoFactory.VersionName;

            txtBackendBranch = FindViewById<TextView>(Resource.Id.txtBackendBranch);
            txtBackendBranch.Text = GitService.Instance.CurrentBackendBranch;

            txtAppBranch = FindViewById<TextView>(Resource.Id.txtAppBranch);
            txtAppBranch.Text = GitService.Instance.CurrentAppBranch;

            txtErrorReuslt = FindViewById<TextView>(Resource.Id.txtErrorResult);

            txtPushKey = FindViewById<TextView>(Resource.Id.txtPushKey);
            // Shows "Empty" when no push token has been received.
            txtPushKey.Text = !string.IsNullOrEmpty(MyFirebaseIIDService.RefreshedToken) ? MyFirebaseIIDService.RefreshedToken : "Empty";

            customServerUrlLayout = FindViewById<LinearLayout>(Resource.Id.linCustomServerUrl);
            edtCustomServerUrl = FindViewById<EditText>(Resource.Id.edtCustomServerUrl);
            btnSaveCustomServerUrl = FindViewById<Button>(Resource.Id.btnSaveCustomServerUrl);
            btnSaveCustomServerUrl.Click += BtnSaveCustomServerUrl_Click;

            serverType = LocalStorage.Instance.ServerType;

            // Only the Custom type shows the URL field, filled with the stored URL.
            if (serverType == ServerType.Custom)
            {
                customServerUrlLayout.Visibility = ViewStates.Visible;
                edtCustomServerUrl.Text = LocalStorage.Instance.CustomServerUrl;
            }
            else
                customServerUrlLayout.Visibility = ViewStates.Gone;

            spnServerUrl = FindViewById<Spinner>(Resource.Id.spnServerUrl);
            urlList = new SelectList();
            urlList.Add(new SelectListItem()
            {
                Text = "DEV",
                Value = "1"
            });
            urlList.Add(new SelectListItem()
            {
                Text = "QA",
                Value = "2"
            });
            urlList.Add(new SelectListItem()
            {
                Text = "PostRelease",
                Value = "3"
            });
            urlList.Add(new SelectListItem()
            {
                Text = "PostRelease2",
                Value = "4"
            });
            urlList.Add(new SelectListItem()
            {
                Text = "Prod",
                Value = "0"
            });
            urlList.Add(new SelectListItem()
            {
                Text = "Custom",
                Value = "5"
            });
            // Finds the item whose parsed Value equals the numeric server type; for example, a
            // ServerType of 2 matches "QA", which is at index 1. If nothing matches,
            // selectedServer is null and IndexOf gives -1.
            selectedServer = urlList.FirstOrDefault(
                x => int.Parse(x.Value) == (int)serverType
            );

            spnServerUrl.Adapter = new Adapters.DeliverOnDropdownListAdapter(this, urlList);
            // The handler checks that the type has changed, so the selection event for the current
            // server that Android delivers after layout causes no switch.
            spnServerUrl.SetSelection(urlList.IndexOf(selectedServer));
            spnServerUrl.ItemSelected += SpnServerUrl_ItemSelected;

            // The controls below are looked up only after this await returns.
            _versionModel = await StoreClient.Instance.GetAppVersions();

            txtCurrentVersion = FindViewById<TextView>(Resource.Id.txtCurrentVersion);
            txtMinVersion = FindViewById<TextView>(Resource.Id.txtMinVersion);
            edtCurrentVersion = FindViewById<EditText>(Resource.Id.edtCurrentVersion);
            edtMinVersion = FindViewById<EditText>(Resource.Id.edtMinVersion);

            // With no version model, the edit fields keep their layout text.
            if (_versionModel != null)
            {
                edtCurrentVersion.Text = _versionModel.CurrentAndroidVersion;
                edtMinVersion.Text = _versionModel.MinimumAndroidVersion;
            }

            // Non-admins get both fields disabled and hidden, so only admins can reach
            // BtnSave_Click with edited values.
            if (WorkContext.Instance.Customer.IsAdmin)
            {
                edtCurrentVersion.Enabled = true;
                edtMinVersion.Enabled = true;

                txtCurrentVersion.Visibility = ViewStates.Visible;
                txtMinVersion.Visibility = ViewStates.Visible;

                edtCurrentVersion.Visibility = ViewStates.Visible;
                edtMinVersion.Visibility = ViewStates.Visible;
            }
            else
            {
                edtCurrentVersion.Enabled = false;
                edtMinVersion.Enabled = false;

                txtCurrentVersion.Visibility = ViewStates.Gone;
                txtMinVersion.Visibility = ViewStates.Gone;

                edtCurrentVersion.Visibility = ViewStates.Gone;
                edtMinVersion.Visibility = ViewStates.Gone;
            }
            // Subscribed only after GetAppVersions returns; OnDestroy removes this handler.
            StoreClient.Instance.OnTrackError += Instance_OnTrackError;
        }

        private void Instance_OnTrackError(object sender, System.EventArgs e)
        {
            // RunOnUiThread lets the event be raised from any thread while the text view is
            // updated on the UI thread.
            RunOnUiThread(() => { txtErrorReuslt.Text = sender.ToString(); });
        }

        private async void BtnSaveCustomServerUrl_Click(object sender, EventArgs e)
        {
            ShowLoadingOverlay();

            // The overlay covers the screen while the entered URL is checked; the URL is saved
            // only if this returns true.
            bool resultOfResponse = await StoreClient.Instance.CheckServerResponse(edtCustomServerUrl.Text);

            HideLoadingOverlay();

            if (resultOfResponse)
            {
                // Type and URL are both persisted before the session is reset and all activities
                // are closed.
                LocalStorage.Instance.ServerType = ServerType.Custom;
                LocalStorage.Instance.CustomServerUrl = edtCustomServerUrl.Text;

                WorkContext.Instance.Reset();
                LoginManager.Instance.LogOut();
                FinishAffinity();
                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
            }
            else
                DialogHelper.ShowNormalDialog(this, "Entered URL is incorrect");
        }

        private async void BtnSave_Click(object sender, EventArgs e)
        {
            var errorMessage = new StringBuilder();
            if (_versionModel == null)
            {
                DialogHelper.ShowAnimationDialog(this, this, "Version model is null.");
                return;
            }
            bool isAnyFieldEdited = false;
            // Both fields are parsed before either is checked, so one dialog can list both errors.
            if (!int.TryParse(edtCurrentVersion.Text, out var android))
            {
                errorMessage.Append("Latest app store version must be a number. \n");
            }
            // ios receives the value parsed from the minimum version field.
            if (!int.TryParse(edtMinVersion.Text, out var ios))
            {
                errorMessage.Append("Minimum required version must be a number");
            }

            // Any parse failure stops the save before the model is touched.
            if (errorMessage.ToString() != string.Empty)
            {
                DialogHelper.ShowNormalDialog(this, errorMessage.ToString());
                return;
            }

            // Compares the parsed number's text form, so "07" becomes "7" and counts as an edit.
            if (android.ToString() != _versionModel.CurrentAndroidVersion)
            {
                _versionModel.CurrentAndroidVersion = android.ToString();
                isAnyFieldEdited = true;
            }
            if (ios.ToString() != _versionModel.MinimumAndroidVersion)
            {
                _versionModel.MinimumAndroidVersion = ios.ToString();
                isAnyFieldEdited = true;
            }
            // If neither value changed, no request is sent and no dialog is shown.
            if (isAnyFieldEdited)
            {
                // The iOS values are sent back exactly as they were loaded.
                string result =
                    await StoreClient.Instance.SetAppVersions(_versionModel.CurrentAndroidVersion, _versionModel.CurrentIOSVersion,
                        _versionModel.MinimumAndroidVersion, _versionModel.MinimumIOSVersion);

                // A non-empty result is shown as the message and skips the success dialog; null or
                // empty counts as success.
                if (!string.IsNullOrEmpty(result))
                {
                    DialogHelper.ShowNormalDialog(this, result);
                    return;
                }
                DialogHelper.ShowAnimationDialog(this, this, "Success saved.");
            }
        }
        private void SpnServerUrl_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // e.Position indexes urlList, and the item's Value is parsed back to a ServerType.
            ServerType newServerType = (ServerType)int.Parse(urlList[e.Position].Value);

            if (serverType != newServerType)
            {
                // Choosing Custom only reveals the URL field; the type is stored only once
                // BtnSaveCustomServerUrl_Click has verified a URL.
                if (newServerType == ServerType.Custom)
                {
                    customServerUrlLayout.Visibility = ViewStates.Visible;
                    edtCustomServerUrl.Text = LocalStorage.Instance.CustomServerUrl;
                }
                else
                {
                    // A preset is stored at once, followed by the same reset, logout and shutdown
                    // as the custom path.
                    LocalStorage.Instance.ServerType = newServerType;
                    QUARENEX.Mobiles.Services.Contexts.WorkContext.Instance.Reset();
                    LoginManager.Instance.LogOut();
                    FinishAffinity();
                    System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                }
            }
        }

        private void btnSendTestError_Click(object sender, EventArgs e)
        {
            try
            {
                // Thrown and caught at once so the error dialog path can be tried.
                throw new Exception("Test error in app settings page!");
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "SettingsActivity.btnSendTestError_Click");
            }
        }

        private void btnSendCrashError_Click(object sender, EventArgs e)
        {
            // Not caught here, so it escapes the click handler.
            throw new Exception("Test crash error in app settings page!");
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            // Closes the screen; no server or version change is made.
            this.Finish();
        }
        #endregion
    }
}
