// Part of the Android stand-in: builds views from the app's layout XML, as Android's LayoutInflater does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Device
{
    static class LayoutBuilder
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly Dictionary<Type, (ConstructorInfo withAttrs, ConstructorInfo plain)> constructors = new Dictionary<Type, (ConstructorInfo, ConstructorInfo)>();
        static readonly string[] platformNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

        internal static View Inflate(LayoutInflater.Inflater inflater, int resource, ViewGroup root, bool attachToRoot) =>
            Inflate(inflater, AppResources.Layout(resource), root, attachToRoot);

        static View Inflate(LayoutInflater.Inflater inflater, XElement xml, ViewGroup root, bool attachToRoot)
        {
            if (xml.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(inflater, xml, root);
                return root;
            }
            var view = Build(inflater, xml, root);
            if (root == null || !attachToRoot)
                return view;
            root.AddView(view);
            return root;
        }

        static void AddChildren(LayoutInflater.Inflater inflater, XElement xml, ViewGroup group)
        {
            foreach (var child in xml.Elements())
            {
                var view = Build(inflater, child, group);
                if (view != null && view.ParentGroup == null)
                    group.AddView(view);
            }
        }

        static string Attr(XElement e, string name) => e.Attribute(AppResources.AndroidNamespace + name)?.Value;

        static int ParseId(string value)
        {
            if (value == null)
                return 0;
            var slash = value.IndexOf('/');
            return slash < 0 ? 0 : AppResources.Id("Id", value.Substring(slash + 1));
        }

        static View Build(LayoutInflater.Inflater inflater, XElement e, ViewGroup parent)
        {
            switch (e.Name.LocalName)
            {
                case "include":
                {
                    var layout = e.Attribute("layout")?.Value ?? "";
                    var id = AppResources.Id("Layout", layout.Substring(layout.IndexOf('/') + 1));
                    var xml = AppResources.Layout(id);
                    if (xml.Name.LocalName == "merge")
                    {
                        Inflate(inflater, xml, parent, true);
                        return null;
                    }
                    var view = Inflate(inflater, xml, parent, false);
                    // Only the id and visibility of the include tag are carried over. Android also
                    // applies its layout_ attributes to the included root.
                    if (Attr(e, "id") != null)
                        view.Id = ParseId(Attr(e, "id"));
                    if (Attr(e, "visibility") != null)
                        view.Visibility = Visibility(Attr(e, "visibility"));
                    return view;
                }
                case "fragment":
                {
                    var name = Attr(e, "name") ?? e.Attribute("class")?.Value;
                    var type = FindType(name, typeof(AndroidX.Fragment.App.Fragment))
                        ?? throw new InflateException("Binary XML: error inflating class fragment: no fragment class " + name);
                    if (inflater.Fragments == null)
                        throw new InflateException("Binary XML: <fragment> " + name + " needs a FragmentActivity");
                    var fragment = (AndroidX.Fragment.App.Fragment)Activator.CreateInstance(type);
                    var view = inflater.Fragments.AddFromLayout(fragment, ParseId(Attr(e, "id")), parent)
                        ?? throw new InflateException("Fragment " + name + " did not create a view.");
                    return view;
                }
                default:
                {
                    var name = e.Name.LocalName == "view" ? e.Attribute("class")?.Value : e.Name.LocalName;
                    // An unknown class becomes a FrameLayout if the element has children, and a
                    // plain View if it has none. Android throws InflateException for a class it
                    // can't find.
                    var type = FindType(name, typeof(View)) ?? (e.HasElements ? typeof(FrameLayout) : typeof(View));
                    var view = Create(type, inflater.Context, new Attributes(e));
                    Apply(view, e);
                    if (view is ViewGroup group)
                        AddChildren(inflater, e, group);
                    return view;
                }
            }
        }

        static View Create(Type type, Context context, IAttributeSet attrs)
        {
            (ConstructorInfo withAttrs, ConstructorInfo plain) c;
            lock (constructors)
                if (!constructors.TryGetValue(type, out c))
                    constructors[type] = c = (type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }), type.GetConstructor(new[] { typeof(Context) }));
            try
            {
                if (c.withAttrs != null)
                    return (View)c.withAttrs.Invoke(new object[] { context, attrs });
                // A type with only a (Context) constructor is still built, without its attributes.
                // Android requires the (Context, AttributeSet) constructor.
                if (c.plain == null)
                    throw new InflateException("Binary XML: error inflating class " + type.FullName + ": no (Context, IAttributeSet) constructor");
                return (View)c.plain.Invoke(new object[] { context });
            }
            catch (TargetInvocationException ex)
            {
                throw new InflateException("Binary XML: error inflating class " + type.FullName + ": " + ex.InnerException.Message, ex.InnerException);
            }
        }

        static ViewStates Visibility(string value) => value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;

        static void Apply(View view, XElement e)
        {
            view.Id = ParseId(Attr(e, "id"));
            if (Attr(e, "visibility") is string visibility)
                view.Visibility = Visibility(visibility);
            if (Attr(e, "enabled") == "false")
                view.Enabled = false;
            if (Attr(e, "tag") is string tag)
                view.Tag = AppResources.Text(tag);
            if (view is TextView text)
            {
                if (Attr(e, "text") is string t)
                    text.Text = AppResources.Text(t);
                text.Hint = AppResources.Text(Attr(e, "hint"));
            }
            if (view is CompoundButton button && Attr(e, "checked") == "true")
                button.Checked = true;
            if (view is GridView grid && int.TryParse(Attr(e, "numColumns"), out var columns))
                grid.NumColumns = columns;
        }

        // A class name as Android writes it (a widget's short name, an androidx or app class's full name, any case) to its type here.
        static Type FindType(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            lock (types)
            {
                if (types.Count == 0)
                    foreach (var t in ViewAssemblies().SelectMany(a => a.GetTypes()))
                        if ((typeof(View).IsAssignableFrom(t) || typeof(AndroidX.Fragment.App.Fragment).IsAssignableFrom(t)) && !t.IsAbstract)
                            types.TryAdd(t.FullName.Replace('+', '.').ToLowerInvariant(), t);
                var key = name.ToLowerInvariant();
                Type found = null;
                if (!key.Contains('.'))
                    found = platformNamespaces.Select(ns => types.GetValueOrDefault(ns.ToLowerInvariant() + key)).FirstOrDefault(t => t != null);
                found ??= types.GetValueOrDefault(key);
                if (found == null)
                {
                    // If the name does not match as given, any type whose simple name matches, in
                    // any case, is taken, with types outside the platform assembly tried first.
                    // Android needs the exact full class name, or the short name of an
                    // android.widget, android.view or android.webkit class.
                    var suffix = "." + key.Substring(key.LastIndexOf('.') + 1);
                    var matches = types.Where(p => p.Key.EndsWith(suffix)).Select(p => p.Value).ToList();
                    found = matches.FirstOrDefault(t => t.Assembly != typeof(View).Assembly) ?? matches.FirstOrDefault();
                }
                return found != null && baseType.IsAssignableFrom(found) ? found : null;
            }
        }

        // The app first, then the assemblies it references that build on this stand-in (SDK widgets), then the platform.
        static IEnumerable<Assembly> ViewAssemblies()
        {
            var platform = typeof(View).Assembly;
            yield return AppResources.App;
            foreach (var name in AppResources.App.GetReferencedAssemblies())
            {
                var assembly = Assembly.Load(name);
                if (assembly != platform && assembly.GetReferencedAssemblies().Any(r => r.Name == platform.GetName().Name))
                    yield return assembly;
            }
            yield return platform;
        }

        sealed class Attributes : Java.Lang.Object, IAttributeSet
        {
            readonly XElement element;

            public Attributes(XElement element)
            {
                this.element = element;
            }

            public string GetAttributeValue(string namespaceURI, string name) =>
                element.Attributes().FirstOrDefault(a => a.Name.LocalName == name && (namespaceURI == null || a.Name.NamespaceName == namespaceURI))?.Value;
        }
    }
}
