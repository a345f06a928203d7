// Stand-in for Android.Content, Android.Content.PM, Android.Content.Res, Android.OS and Android.Net of Mono.Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Device;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string LocationService = "location";

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.App;

        public virtual Android.Content.Res.Resources.Theme Theme => new Android.Content.Res.Resources.Theme(AppResources.ApplicationTheme);

        public virtual string PackageName => AppResources.PackageName;

        public virtual Android.Content.PM.PackageManager PackageManager => new Android.Content.PM.PackageManager();

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>
        /// Only the input method and location names give a service; any other name gives null,
        /// where Android also returns its other system services, such as the connectivity or
        /// notification ones.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager()
            : name == LocationService ? Android.Locations.LocationManager.Instance : null;

        // Services run in the app's process: one instance per class, created on first start or bind.
        public virtual ComponentName StartService(Intent service)
        {
            // OnStartCommand runs at once, before StartService returns, with flags and startId
            // both 0. On Android the call is queued to the main thread and each start gets a new
            // startId.
            Android.App.Service.Get(service).OnStartCommand(service, 0, 0);
            return new ComponentName(PackageName, service.Component.FullName);
        }

        /// <summary>
        /// The flags are ignored and the result is always true. OnBind runs again on every bind,
        /// where Android calls it once and hands its binder to later binds of the same intent.
        /// </summary>
        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            var instance = Android.App.Service.Get(service);
            var binder = instance.OnBind(service);
            Phone.Current.Ui.Post(() => conn.OnServiceConnected(new ComponentName(PackageName, service.Component.FullName), binder));
            return true;
        }

        public virtual void StartActivity(Intent intent) => Phone.Current.StartActivity(intent, null, -1);
    }

    public class ContextWrapper : Context
    {
    }

    [Flags]
    public enum Bind
    {
        None = 0,
        AutoCreate = 1
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    public interface IServiceConnection : Android.Runtime.IJavaObject
    {
        void OnServiceConnected(ComponentName name, Android.OS.IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public class ContextThemeWrapper : ContextWrapper
    {
    }

    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Dismiss();
    }

    public interface IDialogInterfaceOnDismissListener : Android.Runtime.IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        ClearTask = 0x8000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";

        Bundle extras;

        public Intent()
        {
        }

        /// <summary>
        /// The context is ignored and the target is kept as a .NET Type. On Android the component
        /// also carries the context's package name.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        internal Type Component { get; }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>
        /// Hands out the intent's own Bundle, so changes made through it change the intent, where
        /// Android returns a copy. It is null until the first extra is put.
        /// </summary>
        public Bundle Extras => extras;

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        Intent Put(string name, object value)
        {
            (extras ??= new Bundle()).Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, double value) => Put(name, value);
        public Intent PutExtra(string name, string value) => Put(name, value);

        public bool GetBooleanExtra(string name, bool defaultValue) => extras?.Get(name, defaultValue) ?? defaultValue;
        public int GetIntExtra(string name, int defaultValue) => extras?.Get(name, defaultValue) ?? defaultValue;
        public long GetLongExtra(string name, long defaultValue) => extras?.Get(name, defaultValue) ?? defaultValue;
        public string GetStringExtra(string name) => extras?.GetString(name);

        /// <summary>
        /// Gives the component type's short name, or the action and data joined by a space and
        /// trimmed, where Android gives a form such as "Intent { act=... dat=... }".
        /// </summary>
        public override string ToString() => Component != null ? Component.Name : (Action + " " + Data).Trim();
    }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    // One store per name, kept in memory and written to DATA/NAME.json on Commit/Apply.
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();

        readonly string file;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        SharedPreferences(string file)
        {
            this.file = file;
            if (!File.Exists(file))
                return;
            foreach (var p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
            {
                var v = p.Value;
                values[p.Name] = v.ValueKind switch
                {
                    JsonValueKind.String => v.GetString(),
                    JsonValueKind.True => true,
                    JsonValueKind.False => false,
                    JsonValueKind.Number => v.TryGetInt32(out var i) ? i : v.TryGetInt64(out var l) ? l : (object)v.GetSingle(),
                    _ => null
                };
            }
        }

        internal static SharedPreferences Open(string name)
        {
            var file = Path.Combine(Phone.DataDir, name + ".json");
            lock (open)
            {
                if (!open.TryGetValue(file, out var prefs))
                    open[file] = prefs = new SharedPreferences(file);
                return prefs;
            }
        }

        /// <summary>
        /// Convert.ChangeType converts between types, so a stored "5" read with GetInt gives 5 and
        /// a stored int read with GetLong gives a long. On Android both reads throw
        /// ClassCastException.
        /// </summary>
        T Get<T>(string key, T defValue)
        {
            lock (values)
                return values.TryGetValue(key, out var v) && v != null ? (T)Convert.ChangeType(v, typeof(T)) : defValue;
        }

        public bool Contains(string key)
        {
            lock (values)
                return values.ContainsKey(key);
        }

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly List<Action<Dictionary<string, object>>> changes = new List<Action<Dictionary<string, object>>>();

            public Editor(SharedPreferences prefs)
            {
                this.prefs = prefs;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                changes.Add(d => d[key] = value);
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => value == null ? Remove(key) : Put(key, value);

            public ISharedPreferencesEditor Remove(string key)
            {
                changes.Add(d => d.Remove(key));
                return this;
            }

            public ISharedPreferencesEditor Clear()
            {
                changes.Insert(0, d => d.Clear());
                return this;
            }

            public bool Commit()
            {
                string json;
                lock (prefs.values)
                {
                    foreach (var change in changes)
                        change(prefs.values);
                    changes.Clear();
                    json = JsonSerializer.Serialize(prefs.values);
                }
                lock (prefs)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(prefs.file));
                    File.WriteAllText(prefs.file, json);
                }
                // Always true: a failed write throws instead, where Android's Commit returns
                // false.
                return true;
            }

            /// <summary>
            /// Writes the file before returning, just as Commit does. Android's Apply updates
            /// memory at once and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    // Knows the one app installed here: its manifest's package, versionName and versionCode.
    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AppResources.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = AppResources.Manifest("versionName"), VersionCode = int.TryParse(AppResources.Manifest("versionCode"), out var code) ? code : 0 };
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName;
        public string VersionName;
        public int VersionCode;
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        FullSensor = 10
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeSmall = 1,
        SizeNormal = 2,
        SizeLarge = 3,
        SizeXlarge = 4,
        SizeMask = 15
    }

    // The device is a portrait phone: 360 x 640 dp at density 2.
    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;

        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;

        public int SmallestScreenWidthDp { get; set; } = 360;
    }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new Resources();

        public Configuration Configuration { get; } = new Configuration();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public string GetString(int id) => AppResources.GetString(id);

        /// <summary>
        /// Every unit is scaled by Density, so at density 2 both "16px" and "16dp" give 32. Android
        /// leaves px as it is, scales sp by the font scale and converts pt, in and mm by the
        /// screen's dpi.
        /// </summary>
        public float GetDimension(int id) => AppResources.GetDimension(id) * DisplayMetrics.Density;

        public Drawable GetDrawable(int id) => new ResourceDrawable(id);

        public int GetColor(int id) => AppResources.GetColor(id);

        // A theme resolves an attribute to the colour its style (or a parent style) gives it.
        public sealed class Theme : Java.Lang.Object
        {
            readonly string style;

            internal Theme(string style)
            {
                this.style = style;
            }

            /// <summary>
            /// Only colour values resolve, and resolveRefs is ignored. Only Data is filled, where
            /// Android also sets the value's type and resource id and resolves attributes that are
            /// not colours.
            /// </summary>
            public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs)
            {
                var color = AppResources.ThemeColor(style, resid);
                if (color == null)
                    return false;
                outValue.Data = color.Value;
                return true;
            }
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        internal void Put(string key, object value) => Values[key] = value;

        public bool ContainsKey(string key) => Values.ContainsKey(key);

        public ICollection<string> KeySet() => Values.Keys.ToList();

        internal T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public string GetString(string key) => Get<string>(key, null);

        public int GetInt(string key) => Get(key, 0);

        public void PutString(string key, string value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutLong(string key, long value) => Put(key, value);
        public void PutDouble(string key, double value) => Put(key, value);
        public void PutBoolean(string key, bool value) => Put(key, value);

        public override string ToString() => "Bundle[" + string.Join(", ", Values.Select(p => p.Key + "=" + p.Value)) + "]";
    }

    public interface IBinder : Android.Runtime.IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public class Handler : Java.Lang.Object
    {
        public bool Post(Java.Lang.IRunnable r)
        {
            Phone.Current.Ui.RunOrPost(r.Run);
            return true;
        }

        public bool Post(Action action)
        {
            Phone.Current.Ui.RunOrPost(action);
            return true;
        }
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);

        sealed class StringUri : Uri
        {
            readonly string text;

            public StringUri(string text)
            {
                this.text = text;
            }

            public override string ToString() => text;
        }
    }
}
