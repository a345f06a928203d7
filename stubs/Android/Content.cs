// Placeholder for the Android platform stand-in: the few members the core uses until stubs/Android lands.
using System.Collections.Generic;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public class Context
    {
        static readonly Dictionary<string, SharedPreferences> Preferences = new Dictionary<string, SharedPreferences>();

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            if (!Preferences.TryGetValue(name, out var preferences))
                Preferences[name] = preferences = new SharedPreferences();
            return preferences;
        }
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        public bool Contains(string key) => _values.ContainsKey(key);
        public string GetString(string key, string defValue) => _values.TryGetValue(key, out var v) ? v : defValue;
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutString(string key, string value) { _values[key] = value; return this; }
        public ISharedPreferencesEditor Remove(string key) { _values.Remove(key); return this; }
        public bool Commit() => true;
    }
}

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; set; } = new Android.Content.Context();
    }
}

namespace Android.Graphics
{
    public struct Color { }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public void PutDouble(string key, double value) => _values[key] = value;
        public void PutLong(string key, long value) => _values[key] = value;
        public void PutString(string key, string value) => _values[key] = value;
    }
}

namespace Android.Runtime
{
    public class GeneratedEnumAttribute : System.Attribute { }
}
