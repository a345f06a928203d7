// Stand-in for the PerpetualEngine SimpleStorage package (not served): groups of keys kept in Android SharedPreferences.
using System.Text.Json;
using Android.Content;

namespace PerpetualEngine.Storage
{
    public class SimpleStorage
    {
        static Context _context;
        readonly ISharedPreferences _preferences;

        SimpleStorage(ISharedPreferences preferences) => _preferences = preferences;

        public static void SetContext(Context context) => _context = context;

        public static SimpleStorage EditGroup(string groupName)
        {
            var context = _context ?? Android.App.Application.Context;
            return new SimpleStorage(context.GetSharedPreferences(groupName, FileCreationMode.Private));
        }

        public bool HasKey(string key) => _preferences.Contains(key);

        public string Get(string key) => _preferences.GetString(key, null);

        public T Get<T>(string key)
        {
            var value = Get(key);
            return value == null ? default : JsonSerializer.Deserialize<T>(value);
        }

        public void Put(string key, string value) => _preferences.Edit().PutString(key, value).Commit();

        public void Put<T>(string key, T value) => Put(key, JsonSerializer.Serialize(value));

        public void Delete(string key) => _preferences.Edit().Remove(key).Commit();
    }
}
