// Stand-in for the Facebook sign-in SDK binding (Xamarin.Facebook): no one signs in on this device, so a login reports cancel.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Xamarin.Facebook
{
    public sealed class FacebookSdk : Java.Lang.Object
    {
        public static string ApplicationId { get; set; }

        public static void SdkInitialize(Context context)
        {
        }
    }

    public class FacebookException : Java.Lang.RuntimeException
    {
        public FacebookException(string message) : base(message)
        {
        }
    }

    public sealed class AccessToken : Java.Lang.Object
    {
        public string Token { get; internal set; }

        public string UserId { get; internal set; }
    }

    public interface IFacebookCallback : global::Android.Runtime.IJavaObject
    {
        void OnCancel();
        void OnError(FacebookException p0);
        void OnSuccess(Java.Lang.Object p0);
    }

    public interface ICallbackManager : global::Android.Runtime.IJavaObject
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public class CallbackManagerFactory : Java.Lang.Object
    {
        public static ICallbackManager Create() => new CallbackManager();

        sealed class CallbackManager : Java.Lang.Object, ICallbackManager
        {
            // No Facebook activity is ever started here, so no result belongs to it.
            public bool OnActivityResult(int requestCode, int resultCode, Intent data) => false;
        }
    }
}

namespace Xamarin.Facebook.Login
{
    public sealed class LoginResult : Java.Lang.Object
    {
        public AccessToken AccessToken { get; internal set; }
    }

    public class LoginManager : Java.Lang.Object
    {
        IFacebookCallback callback;

        public static LoginManager Instance { get; } = new LoginManager();

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) => this.callback = callback;

        /// <summary>
        /// Does nothing here, whereas the SDK clears the current access token.
        /// </summary>
        public void LogOut()
        {
        }

        internal void LogIn() => callback?.OnCancel();
    }
}

namespace Xamarin.Facebook.Login.Widget
{
    public class LoginButton : Button
    {
        public LoginButton(Context context) : base(context)
        {
        }

        public LoginButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// The permissions are ignored, since no login asks for them here.
        /// </summary>
        public void SetReadPermissions(IList<string> permissions)
        {
        }

        public override bool PerformClick()
        {
            // The callback's OnCancel runs at once inside the click, where the SDK would first
            // open its login screen.
            base.PerformClick();
            LoginManager.Instance.LogIn();
            return true;
        }
    }
}
