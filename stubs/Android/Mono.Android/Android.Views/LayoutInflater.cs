// Stand-in for the Android host (Mono.Android): android.view.LayoutInflater. It builds the view tree of a
// layout at run time from the app's own layout XML (res/layout/NAME.xml, see ResourceTable): each element
// becomes a stand-in view (a plain tag names an Android.Widget / Android.Views / Android.Webkit class; a
// dotted tag names a class by its Java name in [Register] or by its .NET name, the app's own views too),
// constructed with (Context, IAttributeSet); android:id sets its Id from the app's Resource.Id map, and
// android:text / hint / visibility / orientation are kept. <include>, <merge> and <view class="..."> work
// as on Android; <fragment> / FragmentContainerView with android:name add that fragment to the activity.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    [Register("android/view/LayoutInflater")]
    public class LayoutInflater : Java.Lang.Object
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        private static readonly string[] PlainNamespaces = { "Android.Widget", "Android.Views", "Android.Webkit" };
        private static readonly ConcurrentDictionary<string, Type> TypeCache = new ConcurrentDictionary<string, Type>();

        protected LayoutInflater(Context context) => Context = context;

        public Context Context { get; }

        /// <summary>Adds the fragment a layout names (set by AndroidX Fragment's FragmentContainerView).</summary>
        internal static Action<Context, string, View> FragmentTagHandler;

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public static LayoutInflater FromContext(Context context) => From(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // An unknown ID raises InflateException here, where Android throws
            // Resources.NotFoundException.
            if (!ResourceTable.TryGetName(resource, out _, out var name))
                throw new InflateException($"Layout resource ID #0x{resource:x} is not in the app's Resource.Layout");
            var path = ResourceTable.FindFile("layout", name)
                ?? throw new InflateException($"Layout file res/layout/{name}.xml not found under {ResourceTable.ResourceDirectory}");
            var document = XDocument.Load(path);
            return Inflate(document.Root, root, attachToRoot, name);
        }

        private View Inflate(XElement element, ViewGroup root, bool attachToRoot, string layoutName)
        {
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root, layoutName);
                return root;
            }
            var attrs = Attributes(element);
            var view = CreateView(element, attrs, root);
            var @params = root != null ? root.GenerateLayoutParams(attrs) : null;
            if (view is ViewGroup group)
                InflateChildren(element, group, layoutName);
            view.FinishInflate();
            if (root != null && attachToRoot)
            {
                root.AddView(view, @params);
                return root;
            }
            if (@params != null)
                view.LayoutParameters = @params;
            return view;
        }

        private void InflateChildren(XElement parentElement, ViewGroup parent, string layoutName)
        {
            foreach (var element in parentElement.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "include":
                        InflateInclude(element, parent);
                        break;
                    // These tags are dropped here; on Android requestFocus gives the parent focus
                    // and tag sets a keyed tag on the parent.
                    case "requestFocus":
                    case "tag":
                        break;
                    default:
                        Inflate(element, parent, true, layoutName);
                        break;
                }
            }
        }

        private void InflateInclude(XElement element, ViewGroup parent)
        {
            var layout = ResourceTable.ResolveReference((string)element.Attribute("layout"));
            if (layout == 0)
                throw new InflateException("<include> names an unknown layout: " + (string)element.Attribute("layout"));
            var before = parent.ChildCount;
            Inflate(layout, parent, true);
            if (parent.ChildCount != before + 1)
                return;
            var included = parent.GetChildAt(before);
            var attrs = Attributes(element);
            var id = ResourceTable.ResolveReference(attrs.GetAttributeValue(AndroidNamespace, "id"));
            if (id != 0)
                included.Id = id;
            if (attrs.GetAttributeValue(AndroidNamespace, "layout_width") != null)
                included.LayoutParameters = parent.GenerateLayoutParams(attrs);
            var visibility = attrs.GetAttributeValue(AndroidNamespace, "visibility");
            if (visibility != null)
                included.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
        }

        private View CreateView(XElement element, IAttributeSet attrs, ViewGroup root)
        {
            var tag = element.Name.LocalName;
            if (tag == "view")
                tag = (string)element.Attribute("class") ?? "View";
            var type = FindViewType(tag) ?? throw new InflateException($"Binary XML: Error inflating class {tag}: no stand-in or app type of that name");
            var context = Context ?? root?.Context;
            var view = Construct(type, context, attrs);
            if (tag == "fragment" || type.Name == "FragmentContainerView")
            {
                var fragmentClass = attrs.GetAttributeValue(AndroidNamespace, "name") ?? attrs.GetAttributeValue(AndroidNamespace, "class") ?? (string)element.Attribute("class");
                if (fragmentClass != null)
                    FragmentTagHandler?.Invoke(context, fragmentClass, view);
            }
            return view;
        }

        private static View Construct(Type type, Context context, IAttributeSet attrs)
        {
            var withAttrs = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            try
            {
                if (withAttrs != null)
                    return (View)withAttrs.Invoke(new object[] { context, attrs });
                // Falling back to a (Context) constructor goes beyond Android, whose inflater
                // requires the (Context, AttributeSet) constructor and fails without it.
                var plain = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null)
                    ?? throw new InflateException($"Binary XML: Error inflating class {type.FullName}: no (Context, IAttributeSet) constructor");
                return (View)plain.Invoke(new object[] { context });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw new InflateException($"Binary XML: Error inflating class {type.FullName}: {e.InnerException.Message}", e.InnerException);
            }
        }

        /// <summary>A layout tag -> the view type: plain Android names, Java names from [Register], .NET full names.</summary>
        internal static Type FindViewType(string tag)
        {
            if (tag == "fragment")
                tag = "androidx.fragment.app.FragmentContainerView";
            return TypeCache.GetOrAdd(tag, name =>
            {
                if (!name.Contains('.'))
                {
                    foreach (var ns in PlainNamespaces)
                    {
                        var plain = typeof(View).Assembly.GetType(ns + "." + name);
                        if (plain != null)
                            return plain;
                    }
                    return null;
                }
                var types = AllViewTypes();
                // Dotted names match a [Register] Java name first, then the .NET full name
                // exactly, then the .NET full name ignoring case; Android loads only the exact
                // class name. Each result is cached per tag for the life of the process, a miss
                // included.
                return types.FirstOrDefault(t => RegisterName(t) == name)
                    ?? types.FirstOrDefault(t => t.FullName == name)
                    ?? types.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));
            });
        }

        private static string RegisterName(Type type) => type.GetCustomAttribute<RegisterAttribute>(false)?.Name.Replace('/', '.');

        private static List<Type> AllViewTypes()
        {
            var result = new List<Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                result.AddRange(types.Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract));
            }
            return result;
        }

        private static XmlAttributeSet Attributes(XElement element) =>
            new XmlAttributeSet(element.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => (a.Name.NamespaceName, a.Name.LocalName, a.Value)));

        /// <summary>A text attribute's value: "@string/x" is looked up in the app's values, else it is the text.</summary>
        internal static string ResolveText(string value)
        {
            if (value != null && value.StartsWith("@string/", StringComparison.Ordinal))
                return ResourceTable.GetValue("string", value.Substring("@string/".Length)) ?? string.Empty;
            return value;
        }
    }

    [Register("android/view/InflateException")]
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }

        public InflateException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
