/*
 * Signs a customer in with email and password, and also holds the Facebook login callback wiring
 * for a Facebook button that stays hidden. OnCreate initialises the Facebook SDK and registers a
 * facebookCallBack with a callback manager. OnActivityResult forwards results to that manager,
 * which is how a Facebook sign-in reaches the callback. Both the password path, through
 * BtnLogin_Click, and the Facebook path, through facebookCallBack.OnSuccess, call
 * AuthorizationService and end in AuthorizationCompletion. On success that method registers the
 * push token, raises the static OnLoginSuccess event and closes the screen. The loading overlay is
 * shown before each sign-in call and hidden in AuthorizationCompletion.
 */
using System;
using Android.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Services.Authorization;
using AndroidX.CardView.Widget;
using Xamarin.Facebook;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Facebook.Login;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using System.Collections.Generic;
using Android.Text.Method;
using Android.Text;
using QUARENEX.Mobiles.Android.Custom;
using AndroidX.Core.Content;
using QUARENEX.Mobiles.Services;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/AppTheme.MainGF")]
    public class LoginActivity : BaseActivity
    {
        private RelativeLayout rootView;
        private EditText etEmail;
        private EditText etPassword;
        private TextView txtError;
        private TextView txtPasswordError;
        private LinearLayout emailErrorLayout;
        private LinearLayout passwordErrorLayout;
        private CheckBox chkRemember;
        private Button btnForgot;
        private Button btnRegister;
        private Button btnLogin;
        private ImageButton btnBack;
        private ImageButton btnShowPassword;
        private ImageView imgBackgroudPort, imgBackgroudLandLeft, imgBackgroudLandRight;
        private ImageView imgLogo;
        private CardView buttonsLayout;
        /// <summary>
        /// The callback manager created in OnCreate is the same object that OnActivityResult
        /// forwards to. Without that forwarding the Facebook callback never fires.
        /// </summary>
        private ICallbackManager callbackManager;
        /// <summary>
        /// This field is public so facebookCallBack can sign in through the same service instance.
        /// </summary>
        public AuthorizationService AuthorizationService;
        private bool isShowPassword = false;

        /// <summary>
        /// The event is static, so subscribers hear of a login without holding this activity. It is
        /// raised with a null sender and null arguments.
        /// </summary>
        public static event EventHandler OnLoginSuccess;

        /// <summary>
        /// The remember-me box is exposed so the Facebook path uses the same remember flag as the
        /// password path.
        /// </summary>
        public CheckBox ChkRemember
        {
            get { return chkRemember; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // The SDK is initialised before the callback manager and the LoginManager
                // registration that rely on it.
                FacebookSdk.SdkInitialize(global::Android.App.Application.Context);
                AuthorizationService = new AuthorizationService();
                callbackManager = CallbackManagerFactory.Create();
                // A fresh callback bound to this activity instance is registered on the shared
                // LoginManager each time the activity is created.
                LoginManager.Instance.RegisterCallback(callbackManager, new facebookCallBack(this));
                SetContentView(Resource.Layout.login);

                initControls();

                // A caller that has just finished registration sets IsRegistered, and the screen
                // then greets the new user with a dialog.
                var isRegistered = Intent.GetBooleanExtra("IsRegistered", false);

                if (isRegistered == true)
                {
                    DialogHelper.ShowNormalDialogWithTitle(this, "Registration successful.", "Thank you for registering. Please log in using your username and password.");
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "LoginActivity.OnCreate");
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // The request code and result are handed to the Facebook callback manager, which
                // passes a Facebook login result on to facebookCallBack.
                callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "LoginActivity.OnActivityResult");
            }
        }

        private void initControls()
        {
            try
            {
                // The base class's LoadingOverlay is assigned here, so it stays null if
                // initControls fails before this line.
                LoadingOverlay = this.FindViewById(Resource.Id.overlayLoading);

                rootView = FindViewById<RelativeLayout>(Resource.Id.viewRoot);
                etEmail = FindViewById<EditText>(Resource.Id.etTxtEmail);
                etEmail.SetCompoundDrawablesWithIntrinsicBounds(Resources.GetDrawable(CustomThemes.Instance.LoginIcons.LoginEmailIcon), null, null, null);
                etPassword = FindViewById<EditText>(Resource.Id.etPassword);
                etPassword.SetCompoundDrawablesWithIntrinsicBounds(Resources.GetDrawable(CustomThemes.Instance.LoginIcons.LoginPasswordIcon), null, null, null);

                etEmail.ImeOptions = ImeAction.NextInputMethod;
                etPassword.ImeOptions = ImeAction.NextInputMethod;

                chkRemember = FindViewById<CheckBox>(Resource.Id.chkRemember);

                emailErrorLayout = FindViewById<LinearLayout>(Resource.Id.errorEmail);
                // Invisible rather than Gone keeps the error rows' space reserved, so the form
                // does not shift when an error appears. The general error text uses Gone instead.
                emailErrorLayout.Visibility = ViewStates.Invisible;
                passwordErrorLayout = FindViewById<LinearLayout>(Resource.Id.errorPassword);
                passwordErrorLayout.Visibility = ViewStates.Invisible;
                txtError = FindViewById<TextView>(Resource.Id.txtError);
                txtError.Visibility = ViewStates.Gone;
                txtPasswordError = FindViewById<TextView>(Resource.Id.txtErrorPassword);
                btnForgot = FindViewById<Button>(Resource.Id.btnResetPassword);
                btnForgot.Click += BtnForgot_Click;
                btnShowPassword = FindViewById<ImageButton>(Resource.Id.btnShowPassword);
                btnShowPassword.Click += BtnShowPassword_Click;
                btnRegister = FindViewById<Button>(Resource.Id.btnRegister);
                btnRegister.Click += BtnRegister_Click;
                btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
                btnBack.Click += BtnBack_Click;
                btnBack.SetImageDrawable(Resources.GetDrawable(CustomThemes.Instance.LoginIcons.LoginBackButton));

                btnLogin = FindViewById<Button>(Resource.Id.btnLogin);
                buttonsLayout = FindViewById<CardView>(Resource.Id.buttonsLayout);
                // The theme attribute colour is applied only when the active theme asks for it.
                // Otherwise the layout's button background stays.
                if (CustomThemes.Instance.LoginIcons.LoginButtonCustomColor)
                {
                    var themeColor = GraphicsHelper.GetThemeColor(this, Resource.Attribute.loginButtonColor);
                    btnLogin.SetBackgroundColor(themeColor);
                }
                btnLogin.Click += BtnLogin_Click;

                imgBackgroudPort = FindViewById<ImageView>(Resource.Id.backgroundImage);
                imgBackgroudLandLeft = FindViewById<ImageView>(Resource.Id.backgroundImageLandLeft);
                imgBackgroudLandRight = FindViewById<ImageView>(Resource.Id.backgroundImageLandRight);

                imgBackgroudPort.SetImageResource(Resource.Drawable.background);
                imgLogo = FindViewById<ImageView>(Resource.Id.imgLogo);
                imgLogo.SetImageDrawable(Resources.GetDrawable(CustomThemes.Instance.LoginIcons.LoginLogo));
                
                // The Facebook button is hidden but still configured to request the email
                // permission.
                List<String> permissionNeeds = new List<String>();
                permissionNeeds.Add("email");
                var btnFacebook = FindViewById<LoginButton>(Resource.Id.loginButton);
                btnFacebook.Visibility = ViewStates.Gone;
                btnFacebook.SetReadPermissions(permissionNeeds);
            }
            catch (Exception ex)
            {
                Helpers.DialogHelper.ShowErrorDialog(this, this, ex, "LoginActivity.initControls");
            }
        }

        private async void BtnLogin_Click(object sender, EventArgs e)
        {
            // Both fields are trimmed first, so surrounding spaces never reach validation or the
            // sign-in call.
            string username = etEmail.Text.Trim();
            string password = etPassword.Text.Trim();
            try
            {
                emailErrorLayout.Visibility = ViewStates.Invisible;
                passwordErrorLayout.Visibility = ViewStates.Invisible;
                txtError.Visibility = ViewStates.Gone;
                if (string.IsNullOrEmpty(username))
                {
                    emailErrorLayout.Visibility = ViewStates.Visible;
                    return;
                }
                else
                {
                    var match = global::Android.Util.Patterns.EmailAddress.Matcher(username);
                    if (match.Matches() == false)
                    {
                        emailErrorLayout.Visibility = ViewStates.Visible;
                        return;
                    }
                }
                if (string.IsNullOrEmpty(password))
                {
                    txtPasswordError.Text = "Please Enter your password";
                    passwordErrorLayout.Visibility = ViewStates.Visible;
                    return;
                }
                else
                {
                    if (password.Length < 6)
                    {
                        txtPasswordError.Text = "Enter 6-8 characters";
                        passwordErrorLayout.Visibility = ViewStates.Visible;
                        return;
                    }
                }
                // The overlay shown here is hidden by AuthorizationCompletion on both success and
                // failure.
                LoadingOverlay.Visibility = global::Android.Views.ViewStates.Visible;

                AccountResult result = await AuthorizationService.SignInCustomer(username, password, this.chkRemember.Checked);
                AuthorizationCompletion(result);

            }
            catch (Exception ex)
            {
                Helpers.DialogHelper.ShowErrorDialog(this, this, ex, "LoginActivity.BtnLogin_Click");
            }
        }

        /// <summary>
        /// Success means a non-null account whose Message is null or empty. Any message is treated
        /// as an error and shown to the user. On failure the Facebook session is logged out, so the
        /// next Facebook attempt starts fresh.
        /// </summary>
        public void AuthorizationCompletion(AccountResult account)
        {
            try
            {
                if (account != null && string.IsNullOrEmpty(account.Message))
                {
                    this.LoadingOverlay.Visibility = global::Android.Views.ViewStates.Gone;
                    
                    // The push registration is sent only after sign-in succeeds and before
                    // listeners hear of the login.
                    QUARENEX.Mobiles.Services.MyFirebaseIIDService.SendRegistrationToServer();
                    
                    LoginActivity.OnLoginSuccess?.Invoke(null, null);
                    this.Finish();
                }
                else
                {
                    this.LoadingOverlay.Visibility = global::Android.Views.ViewStates.Gone;
                    txtError.Visibility = ViewStates.Visible;
                    txtError.Text = account.Message;
                    LoginManager.Instance.LogOut();
                }
            }
            catch (Exception ex)
            {
                Helpers.DialogHelper.ShowErrorDialog(this, this, ex, "LoginActivity.AuthorizationCompletion");
            }
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            Finish();
        }

        private void BtnRegister_Click(object sender, EventArgs e)
        {
            // This screen closes before registration opens, so leaving registration does not come
            // back here.
            Finish();
            var registerScreen = new Intent(this, typeof(RegisterWithWebActivity));
            StartActivity(registerScreen);
        }

        private void BtnForgot_Click(object sender, EventArgs e)
        {
            var passwordReoveryScreen = new Intent(this, typeof(PasswordRecoveryActivity));
            StartActivity(passwordReoveryScreen);
        }

        private void BtnShowPassword_Click(object sender, EventArgs e)
        {
            // The flag flips on each tap. When shown, the password uses
            // HideReturnsTransformationMethod and the button shows a cross icon; when hidden, it
            // uses PasswordTransformationMethod.
            isShowPassword = !isShowPassword;
            if (isShowPassword == true)
            {
                btnShowPassword.SetImageResource(Resource.Drawable.cross);
                etPassword.TransformationMethod = HideReturnsTransformationMethod.Instance;
            }
            else
            {
                btnShowPassword.SetImageResource(Resource.Drawable.ic_pass);
                etPassword.TransformationMethod = PasswordTransformationMethod.Instance;
            }
        }

        /// <summary>
        /// The activity declares that it handles orientation and screen-size changes itself, so
        /// Android calls this method instead of recreating it. Landscape shows the two side
        /// background images and hides the portrait one, and portrait does the reverse.
        /// </summary>
        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            if (newConfig.Orientation == global::Android.Content.Res.Orientation.Landscape)
            {
                imgBackgroudPort.Visibility = ViewStates.Gone;
                imgBackgroudLandLeft.Visibility = ViewStates.Visible;
                imgBackgroudLandRight.Visibility = ViewStates.Visible;
            }
            else
            {
                imgBackgroudPort.Visibility = ViewStates.Visible;
                imgBackgroudLandLeft.Visibility = ViewStates.Gone;
                imgBackgroudLandRight.Visibility = ViewStates.Gone;
            }
        }
    }

    /// <summary>
    /// This class derives from Java.Lang.Object so it can implement the Java IFacebookCallback
    /// interface. It routes a successful Facebook login into the activity's normal completion path.
    /// </summary>
    class facebookCallBack : Java.Lang.Object, IFacebookCallback
    {
        private LoginActivity _activity;

        public facebookCallBack(LoginActivity activity)
        {
            _activity = activity;
        }

        /// <summary>
        /// No action is needed here, because the overlay is shown only after a successful Facebook
        /// login.
        /// </summary>
        public void OnCancel()
        {

        }

        public void OnError(FacebookException p0)
        {

        }

        /// <summary>
        /// The SDK's result object is cast to LoginResult. Its access token and user id are
        /// exchanged for an account through the activity's AuthorizationService, using the remember
        /// flag from the activity's checkbox.
        /// </summary>
        public async void OnSuccess(Java.Lang.Object p0)
        {
            try
            {
                _activity.LoadingOverlay.Visibility = global::Android.Views.ViewStates.Visible;
                LoginResult loginResult = (LoginResult)p0;
                String tokenId = loginResult.AccessToken.Token;
                String fbUserId = loginResult.AccessToken.UserId;

                AccountResult result = await _activity.AuthorizationService.SignInFacebookCustomer(tokenId, fbUserId, _activity.ChkRemember.Checked);
                _activity.AuthorizationCompletion(result);
            }
            catch(Exception ex)
            {
                Helpers.DialogHelper.ShowErrorDialog(_activity, _activity, ex, "LoginActivity.facebookCallBack.OnSuccess");
            }
        }
    }
}
