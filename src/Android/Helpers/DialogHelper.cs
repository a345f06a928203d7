/*
 * Builds the app's alert dialogs through one private show method. Each public method passes a
 * callback that fills in an AlertDialog.Builder. show checks that the activity is still live, then
 * runs the callback and shows the result, logging any failure instead of throwing. ShowErrorDialog
 * also logs the exception and sends it to the store's server through StoreClient.
 */
using System;
using Android.App;
using Android.Content;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Store;
using AlertDialog = Android.App.AlertDialog;

namespace QUARENEX.Mobiles.Android.Helpers
{
    /// <summary>
    /// The app's dialogs. Every dialog is built and shown on the UI thread, since callers reach
    /// here from worker threads and timers too.
    /// </summary>
    public static class DialogHelper
    {
        /// <summary>
        /// Adapts an Action to Android's dismiss listener, so ShowAnimationDialog's callers can
        /// pass a lambda. A null action makes dismissal a no-op.
        /// </summary>
        public class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
        {
            private readonly Action _onDismiss;

            public OnDismissListener(Action onDismiss)
            {
                _onDismiss = onDismiss;
            }

            public void OnDismiss(IDialogInterface dialog)
            {
                _onDismiss?.Invoke();
            }
        }

        /// <summary>
        /// The app's error dialog: the exception's message with an OK button. The error is also
        /// reported to the store's server.
        /// </summary>
        public static void ShowErrorDialog(this Context context, Activity activity, Exception ex, string where)
        {
            // Logging and tracking run before show's activity check, so the error is recorded even
            // when no dialog can be shown.
            global::QUARENEX.Mobiles.Helpers.Logger.Instance.Exception(ex, where);
            trackError(ex, where);

            // The explicit activity is used first. The context is used only when it is an
            // Activity; otherwise no dialog appears. A null exception gives a dialog with no
            // message.
            show(activity ?? context as Activity, builder => builder
                .SetTitle("Error")
                .SetMessage(ex?.Message)
                .SetPositiveButton("OK", (s, e) => { }));
        }

        public static void ShowNormalDialog(Context context, string message)
        {
            show(context as Activity, builder => builder
                .SetMessage(message)
                .SetPositiveButton("OK", (s, e) => { }));
        }

        public static void ShowNormalDialogWithTitle(Context context, string title, string message)
        {
            show(context as Activity, builder => builder
                .SetTitle(title)
                .SetMessage(message)
                .SetPositiveButton("OK", (s, e) => { }));
        }

        /// <summary>
        /// The listener runs whenever the dialog is dismissed, including through the OK button.
        /// </summary>
        public static void ShowAnimationDialog(Context context, Activity activity, string message, OnDismissListener listener = null)
        {
            show(activity ?? context as Activity, builder => builder
                .SetMessage(message)
                .SetPositiveButton("OK", (s, e) => { })
                .SetOnDismissListener(listener));
        }

        /// <summary>
        /// No button and not cancelable: the screen stays locked behind the message.
        /// </summary>
        public static void ShowBlockingDialog(BaseActivity activity, string message)
        {
            show(activity, builder => builder
                .SetMessage(message)
                .SetCancelable(false));
        }

        public static void ShowConfirmDialogWithOK(Context context, string message, EventHandler<DialogClickEventArgs> onOk)
        {
            // Not cancelable, so the dialog closes only through OK, which also runs onOk.
            show(context as Activity, builder => builder
                .SetMessage(message)
                .SetCancelable(false)
                .SetPositiveButton("OK", onOk));
        }

        private static void show(Activity activity, Func<AlertDialog.Builder, AlertDialog.Builder> build)
        {
            // Without a live activity there is no window to show a dialog in.
            if (activity == null || activity.IsFinishing)
            {
                return;
            }

            // The builder callback runs inside this lambda, so the dialog is both built and shown
            // on the UI thread.
            activity.RunOnUiThread(() =>
            {
                try
                {
                    // A failure in building or showing, for example if the activity's window is
                    // gone by the time this runs, is logged and swallowed so it never reaches the
                    // caller.
                    build(new AlertDialog.Builder(activity)).Show();
                }
                catch (Exception ex)
                {
                    global::QUARENEX.Mobiles.Helpers.Logger.Instance.Exception(ex, "DialogHelper.show");
                }
            });
        }

        private static void trackError(Exception ex, string where)
        {
            // Nothing is sent when there is no exception or when no StoreClient instance exists
            // yet.
            if (ex == null || !StoreClient.HasInstance())
            {
                return;
            }

            var client = StoreClient.Instance;
            // Sends the source tag, the API base URL, the platform and app version name, the
            // exception's message and stack trace, and the current UTC time in round-trip ("o")
            // format.
            client.TrackError("Android error", where, ApiUrl.BaseUrl, "Android " + DeviceInfoFactory.VersionName,
                ex.Message, ex.StackTrace, DateTime.UtcNow.ToString("o"));
        }
    }
}
