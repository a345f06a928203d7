// Stand-in for Android.App of Mono.Android: activities on the device's back stack, the application, dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Device;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public ConfigChanges ConfigurationChanges { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Application : ContextWrapper
    {
        static Application current;

        public static Context Context => current ??= new Application();

        internal static void Use(Application application) => current = application;

        public virtual void OnCreate()
        {
        }
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2
    }

    public abstract class Service : ContextWrapper
    {
        static readonly Dictionary<Type, Service> running = new Dictionary<Type, Service>();

        internal static Service Get(Intent intent)
        {
            if (!running.TryGetValue(intent.Component, out var service))
            {
                service = (Service)Activator.CreateInstance(intent.Component);
                running[intent.Component] = service;
                service.OnCreate();
            }
            return service;
        }

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, [Android.Runtime.GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public abstract Android.OS.IBinder OnBind(Intent intent);
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    public class Activity : ContextThemeWrapper
    {
        internal readonly FrameLayout ContentFrame;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal bool NoHistory;
        LayoutInflater inflater;

        public Activity()
        {
            ContentFrame = new FrameLayout(this) { Host = this };
        }

        public Intent Intent { get; set; }

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed { get; internal set; }

        public Window Window { get; } = Window.Create();

        public View CurrentFocus { get; internal set; }

        public ScreenOrientation RequestedOrientation { get; set; }

        public Application Application => (Application)Application.Context;

        public LayoutInflater LayoutInflater => inflater ??= LayoutInflater.Create(this, Fragments);

        internal virtual AndroidX.Fragment.App.FragmentManager Fragments => null;

        Resources.Theme theme;

        public override Resources.Theme Theme => theme ??= new Resources.Theme(GetType().GetCustomAttributes(typeof(ActivityAttribute), true).Cast<ActivityAttribute>().FirstOrDefault()?.Theme ?? AppResources.ApplicationTheme);

        public override string ToString() => GetType().Name;

        public void SetContentView(int layoutResID)
        {
            ContentFrame.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, ContentFrame, true);
        }

        public void SetContentView(View view)
        {
            ContentFrame.RemoveAllViews();
            ContentFrame.AddView(view);
        }

        public View FindViewById(int id) => ContentFrame.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void RunOnUiThread(Action action) => Phone.Current.Ui.RunOrPost(action);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public override void StartActivity(Intent intent) => Phone.Current.StartActivity(intent, this, -1);

        public void StartActivityForResult(Intent intent, int requestCode) => Phone.Current.StartActivity(intent, this, requestCode);

        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Phone.Current.Finish(this);
        }

        public void FinishAffinity() => Phone.Current.FinishAffinity(this);

        public virtual void OnBackPressed() => Finish();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        // Lifecycle steps run by the device; fragments follow their activity (2 = created, 3 = started, 4 = resumed).
        internal void PerformCreate()
        {
            // The Bundle is always null here, so an activity never sees restored state; Android
            // passes the saved state when it re-creates one.
            OnCreate(null);
            Fragments?.MoveTo(2);
        }

        internal void PerformStart(bool restart)
        {
            if (restart)
                OnRestart();
            OnStart();
            Fragments?.MoveTo(3);
        }

        internal void PerformResume()
        {
            OnResume();
            Fragments?.MoveTo(4);
            OnWindowFocusChanged(true);
        }

        internal void PerformPause()
        {
            OnWindowFocusChanged(false);
            Fragments?.MoveTo(3);
            OnPause();
        }

        internal void PerformStop()
        {
            Fragments?.MoveTo(2);
            OnStop();
        }

        internal void PerformDestroy()
        {
            Fragments?.MoveTo(0);
            OnDestroy();
            IsDestroyed = true;
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly FrameLayout ContentFrame;
        internal bool Cancelable = true;

        public Dialog(Context context)
        {
            Context = context;
            ContentFrame = new FrameLayout(context) { Host = this };
        }

        public Context Context { get; }

        public Window Window { get; } = Window.Create();

        public bool IsShowing { get; private set; }

        internal virtual string Title => null;

        public void SetContentView(int layoutResID)
        {
            ContentFrame.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, ContentFrame, true);
        }

        public void SetContentView(View view)
        {
            ContentFrame.RemoveAllViews();
            ContentFrame.AddView(view);
        }

        public View FindViewById(int id) => ContentFrame.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;

        IDialogInterfaceOnDismissListener dismissListener;

        /// <summary>
        /// The flag is ignored in this stub; on Android it decides whether a touch outside the
        /// dialog cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public virtual void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            Phone.Current.ShowDialog(this);
        }

        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            Phone.Current.DismissDialog(this);
            dismissListener?.OnDismiss(this);
        }

        /// <summary>
        /// Here cancel only dismisses; Android's Dialog.Cancel also calls the cancel listener
        /// before dismissing.
        /// </summary>
        public void Cancel() => Dismiss();
    }

    public class AlertDialog : Dialog
    {
        internal string TitleText;
        internal string MessageText;
        internal readonly SortedDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        protected AlertDialog(Context context) : base(context)
        {
        }

        internal override string Title => TitleText;

        public void SetTitle(string title) => TitleText = title;

        public void SetMessage(string message) => MessageText = message;

        public void SetMessage(Java.Lang.ICharSequence message) => MessageText = message?.ToString();

        // Android's button ids: positive -1, negative -2, neutral -3; SetButton/SetButton2/SetButton3 are the first, second and third.
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => Buttons[whichButton] = (text, handler);

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-1, text, handler);

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-2, text, handler);

        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-3, text, handler);

        internal void Press(int which)
        {
            // The dialog is dismissed before the button's handler runs; Android runs the handler
            // first and dismisses afterwards.
            var handler = Buttons[which].Handler;
            Dismiss();
            handler?.Invoke(this, new DialogClickEventArgs(which));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                dialog.SetTitle(title);
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.SetMessage(message);
                return this;
            }

            public Builder SetMessage(Java.Lang.ICharSequence message)
            {
                dialog.SetMessage(message);
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                dialog.SetCancelable(cancelable);
                return this;
            }

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener onDismissListener)
            {
                dialog.SetOnDismissListener(onDismissListener);
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.SetButton(-1, text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.SetButton(-2, text, handler);
                return this;
            }

            /// <summary>
            /// Each call returns the same dialog; Android's Builder.Create makes a new AlertDialog
            /// every time.
            /// </summary>
            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }
}
