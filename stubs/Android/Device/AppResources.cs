// Part of the Android stand-in: the app's resources, read from its generated Resource class and the Resources folder copied beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Android.Device
{
    static class AppResources
    {
        internal static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";
        static readonly object gate = new object();
        static Assembly app;
        static string folder;
        static Dictionary<string, Dictionary<int, string>> names;
        static Dictionary<string, Dictionary<string, int>> ids;
        static Dictionary<string, string> values;
        static string packageName;
        static string applicationTheme;
        static Dictionary<string, XElement> styles;
        static Dictionary<string, string> layoutFiles;
        static Dictionary<int, XElement> layouts;

        internal static Assembly App
        {
            get
            {
                Load();
                return app;
            }
        }

        internal static void Use(Assembly assembly)
        {
            lock (gate)
            {
                app = assembly;
                names = null;
            }
        }

        static void Load()
        {
            lock (gate)
            {
                if (names != null)
                    return;
                app ??= AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a != typeof(AppResources).Assembly && FindResourceClass(a) != null)
                    ?? throw new InvalidOperationException("No app assembly with a generated Resource class is loaded.");
                names = new Dictionary<string, Dictionary<int, string>>();
                ids = new Dictionary<string, Dictionary<string, int>>();
                foreach (var kind in FindResourceClass(app).GetNestedTypes())
                {
                    var byId = names[kind.Name] = new Dictionary<int, string>();
                    var byName = ids[kind.Name] = new Dictionary<string, int>();
                    foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        var id = (int)f.GetValue(null);
                        byId[id] = f.Name;
                        byName[f.Name] = id;
                    }
                }
                var dir = Path.GetDirectoryName(app.Location);
                // Only the plain values and layout folders are read. Qualified folders such as
                // values-fr or layout-land are never used, where Android picks them by the device
                // configuration.
                folder = Path.Combine(dir, "Resources");
                values = new Dictionary<string, string>();
                styles = new Dictionary<string, XElement>();
                // An <item type="dimen" name="x"> is filed under "item/x", not "dimen/x", so the
                // dimension and string lookups miss it. Android files it under its type.
                if (Directory.Exists(Path.Combine(folder, "values")))
                    foreach (var file in Directory.GetFiles(Path.Combine(folder, "values"), "*.xml"))
                        foreach (var e in XDocument.Load(file).Root.Elements().Where(e => e.Attribute("name") != null))
                            if (e.Name.LocalName == "style")
                                styles[e.Attribute("name").Value] = e;
                            else
                                values[e.Name.LocalName + "/" + e.Attribute("name").Value] = e.Name.LocalName == "string" ? Unescape(e.Value) : e.Value.Trim();
                layoutFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                layouts = new Dictionary<int, XElement>();
                if (Directory.Exists(Path.Combine(folder, "layout")))
                    foreach (var file in Directory.GetFiles(Path.Combine(folder, "layout"), "*.xml"))
                        layoutFiles.TryAdd(Path.GetFileNameWithoutExtension(file), file);
                var manifest = Path.Combine(dir, "Properties", "AndroidManifest.xml");
                var root = manifestRoot = File.Exists(manifest) ? XDocument.Load(manifest).Root : null;
                packageName = root?.Attribute("package")?.Value ?? app.GetName().Name;
                applicationTheme = root?.Element("application")?.Attribute(AndroidNamespace + "theme")?.Value;
            }
        }

        static Type FindResourceClass(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null && t.GetNestedType("Layout") != null);
            }
            catch (ReflectionTypeLoadException)
            {
                return null;
            }
        }

        // Android's string resource rules: quotes keep whitespace, otherwise runs of whitespace become one space; \n, \t, \', \" escapes.
        static string Unescape(string raw)
        {
            var s = raw.Trim();
            // Only quotes around the whole string keep whitespace, and those quotes are dropped.
            // Quotes inside the string stay as written, where Android drops them too and keeps
            // whitespace only between them.
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
                s = s.Substring(1, s.Length - 2);
            else
                s = Regex.Replace(s, @"\s+", " ");
            return Regex.Replace(s, @"\\(u[0-9a-fA-F]{4}|.)", m => m.Groups[1].Value switch
            {
                "n" => "\n",
                "t" => "\t",
                var u when u.Length == 5 => ((char)Convert.ToInt32(u.Substring(1), 16)).ToString(),
                var c => c
            });
        }

        static XElement manifestRoot;

        internal static string Manifest(string androidAttribute)
        {
            Load();
            return manifestRoot?.Attribute(AndroidNamespace + androidAttribute)?.Value;
        }

        internal static string ApplicationTheme
        {
            get
            {
                Load();
                return applicationTheme;
            }
        }

        // The colour a theme style gives an attribute, following parents (the parent attribute or the dotted name).
        internal static int? ThemeColor(string style, int attrId)
        {
            Load();
            var attr = Name("Attribute", attrId);
            for (var name = style?.Replace("@style/", ""); !string.IsNullOrEmpty(name);)
            {
                // A parent outside the app's values, such as a platform or AppCompat theme, ends
                // the search with no colour. Android would go on to resolve the attribute from
                // that theme.
                if (!styles.TryGetValue(name, out var e))
                    break;
                var item = e.Elements("item").FirstOrDefault(i => (string)i.Attribute("name") == attr || (string)i.Attribute("name") == "android:" + attr);
                if (item != null)
                {
                    var v = item.Value.Trim();
                    return v.StartsWith("@color/") || v.StartsWith("#") ? ColorValue(v) : (int?)null;
                }
                name = ((string)e.Attribute("parent"))?.Replace("@style/", "") ?? (name.Contains('.') ? name.Substring(0, name.LastIndexOf('.')) : null);
            }
            return null;
        }

        internal static string PackageName
        {
            get
            {
                Load();
                return packageName;
            }
        }

        internal static string Name(string kind, int id)
        {
            if (id == 0)
                return null;
            try
            {
                Load();
            }
            catch (InvalidOperationException)
            {
                return "0x" + id.ToString("x8");
            }
            return names.TryGetValue(kind, out var byId) && byId.TryGetValue(id, out var name) ? name : "0x" + id.ToString("x8");
        }

        internal static int Id(string kind, string name)
        {
            Load();
            return ids.TryGetValue(kind, out var byName) && byName.TryGetValue(name, out var id) ? id : 0;
        }

        static string Value(string type, string kind, int id)
        {
            var name = Name(kind, id);
            if (!values.TryGetValue(type + "/" + name, out var value))
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + kind + "." + name + ")");
            return value;
        }

        // As Android's getText: a colour resource reads as its value, "#aarrggbb".
        internal static string GetString(int id) => Name("Color", id).StartsWith("0x") ? Value("string", "String", id) : "#" + GetColor(id).ToString("x8");

        internal static int GetColor(int id) => ColorValue(Value("color", "Color", id));

        // A colour value as resources write it: a reference to another colour resource, or a colour Color.ParseColor reads.
        static int ColorValue(string v) => v.StartsWith("@color/") ? GetColor(Id("Color", v.Substring(7))) : Android.Graphics.Color.ParseColor(v);

        internal static float GetDimension(int id)
        {
            // The unit is dropped, so "16sp", "16dp" and "16px" all give 16. A value that starts
            // with no number gives 0.
            var m = Regex.Match(Value("dimen", "Dimension", id), @"^-?[\d.]+");
            return m.Success ? float.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
        }

        // An attribute value as the app sees it: @string/x is looked up.
        internal static string Text(string raw)
        {
            if (raw == null || !raw.StartsWith("@string/"))
                return raw;
            Load();
            return values.TryGetValue("string/" + raw.Substring(8), out var s) ? s : raw;
        }

        internal static XElement Layout(int id)
        {
            var name = Name("Layout", id);
            Load();
            lock (gate)
            {
                if (layouts.TryGetValue(id, out var root))
                    return root;
                if (name == null || !layoutFiles.TryGetValue(name, out var file))
                    throw new Android.Content.Res.Resources.NotFoundException("Layout " + name + " not found in " + Path.Combine(folder, "layout"));
                return layouts[id] = XDocument.Load(file).Root;
            }
        }
    }
}
