// Stand-in for the Android host (Mono.Android): the part of Android's resource system that ties a resource
// id to its name and its file. The id -> name map comes from the app's generated C# Resource class
// (nested classes Layout, Id, Color, ... of int constants), found by reflection on the loaded assemblies;
// the files are the app's res/ folder copied beside the program (AppContext.BaseDirectory/res), or the
// folder named by ResourceTable.ResourceDirectory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    /// <summary>Stand-in-only: resource ids, names and files of the running app.</summary>
    public static class ResourceTable
    {
        private static readonly object Lock = new object();
        private static readonly Dictionary<int, (string type, string name)> ById = new Dictionary<int, (string, string)>();
        private static readonly Dictionary<(string type, string name), int> ByName = new Dictionary<(string, string), int>();
        private static readonly Dictionary<(string type, string name), int[]> Arrays = new Dictionary<(string, string), int[]>();
        private static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();
        private static Dictionary<(string type, string name), string> _values;
        private static string _resourceDirectory;

        /// <summary>The res/ folder; by default AppContext.BaseDirectory/res (or Resources/ there).</summary>
        public static string ResourceDirectory
        {
            get
            {
                if (_resourceDirectory != null)
                    return _resourceDirectory;
                foreach (var name in new[] { "res", "Resources" })
                {
                    var path = Path.Combine(AppContext.BaseDirectory, name);
                    if (Directory.Exists(path))
                        return path;
                }
                return Path.Combine(AppContext.BaseDirectory, "res");
            }
            set
            {
                _resourceDirectory = value;
                _values = null;
            }
        }

        public static bool TryGetName(int id, out string type, out string name)
        {
            lock (Lock)
            {
                if (!ById.TryGetValue(id, out var entry))
                {
                    ScanAssemblies();
                    ById.TryGetValue(id, out entry);
                }
                type = entry.type;
                name = entry.name;
                return type != null;
            }
        }

        public static int GetId(string type, string name)
        {
            lock (Lock)
            {
                if (!ByName.TryGetValue((type, name), out var id))
                {
                    ScanAssemblies();
                    if (!ByName.TryGetValue((type, name), out id))
                        ByName.TryGetValue((type, name.Replace('.', '_')), out id);
                }
                return id;
            }
        }

        /// <summary>"@+id/x", "@id/x", "@android:id/x", "@layout/x" ... -> the id (0 when unknown).</summary>
        public static int ResolveReference(string reference)
        {
            // A reference that starts with '?' is resolved here like an '@' reference, by name
            // alone. Android instead resolves a '?' theme attribute through the current theme.
            if (string.IsNullOrEmpty(reference) || reference[0] != '@' && reference[0] != '?')
                return 0;
            var body = reference.Substring(1).TrimStart('+');
            var framework = body.StartsWith("android:", StringComparison.Ordinal);
            if (framework)
                body = body.Substring("android:".Length);
            var slash = body.IndexOf('/');
            if (slash < 0)
                return 0;
            var type = body.Substring(0, slash);
            var name = body.Substring(slash + 1);
            if (framework)
                return FrameworkId(type, name);
            var id = GetId(type, name);
            return id != 0 ? id : FrameworkId(type, name);
        }

        private static int FrameworkId(string type, string name)
        {
            var nested = typeof(Android.Resource).GetNestedTypes().FirstOrDefault(t => ResourceType(t.Name) == type);
            var field = nested?.GetFields().FirstOrDefault(f => string.Equals(f.Name, name.Replace("_", string.Empty), StringComparison.OrdinalIgnoreCase));
            return field?.GetRawConstantValue() is int value ? value : 0;
        }

        /// <summary>The path of a file resource (res/TYPE/NAME.xml), or null.</summary>
        public static string FindFile(string type, string name)
        {
            var directory = Path.Combine(ResourceDirectory, type);
            if (!Directory.Exists(directory))
                return null;
            foreach (var candidate in new[] { name, name.ToLowerInvariant(), SnakeCase(name) })
            {
                foreach (var extension in new[] { ".xml", ".axml" })
                {
                    var path = Path.Combine(directory, candidate + extension);
                    if (File.Exists(path))
                        return path;
                }
            }
            return null;
        }

        /// <summary>A value resource (res/values*/*.xml: string, color, dimen, integer, bool), or null.</summary>
        public static string GetValue(string type, string name)
        {
            var values = _values ??= LoadValues();
            if (values.TryGetValue((type, name), out var value) || values.TryGetValue((type, name.ToLowerInvariant()), out value))
            {
                // A value that refers to another resource of its kind is followed.
                if (value.StartsWith("@", StringComparison.Ordinal) && value.Contains('/'))
                {
                    var target = value.Substring(value.IndexOf('/') + 1);
                    return target == name ? null : GetValue(type, target);
                }
                return value;
            }
            return null;
        }

        private static Dictionary<(string type, string name), string> LoadValues()
        {
            var result = new Dictionary<(string, string), string>();
            // Only the plain res/values folder is read in this stub. Android also reads qualified
            // folders such as values-land or values-de and picks one of them by the device
            // configuration.
            var directory = Path.Combine(ResourceDirectory, "values");
            if (!Directory.Exists(directory))
                return result;
            foreach (var file in Directory.GetFiles(directory, "*.xml"))
            {
                XDocument document;
                try
                {
                    document = XDocument.Load(file);
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (var element in document.Root?.Elements() ?? Enumerable.Empty<XElement>())
                {
                    var name = (string)element.Attribute("name");
                    if (name == null)
                        continue;
                    var type = element.Name.LocalName == "item" ? (string)element.Attribute("type") ?? "item" : element.Name.LocalName;
                    if (type == "dimension")
                        type = "dimen";
                    result[(type, name)] = element.Value;
                }
            }
            return result;
        }

        private static string SnakeCase(string name)
        {
            var builder = new System.Text.StringBuilder();
            for (var i = 0; i < name.Length; i++)
            {
                if (char.IsUpper(name[i]) && i > 0 && name[i - 1] != '_')
                    builder.Append('_');
                builder.Append(char.ToLowerInvariant(name[i]));
            }
            return builder.ToString();
        }

        /// <summary>The Resource class's nested class name -> the res/ type ("Layout" -> "layout", "Dimension" -> "dimen").</summary>
        internal static string ResourceType(string nestedName)
        {
            switch (nestedName)
            {
                case "Dimension": return "dimen";
                case "Attribute": return "attr";
                case "Animation": return "anim";
                case "Boolean": return "bool";
                default: return nestedName.ToLowerInvariant();
            }
        }

        private static void ScanAssemblies()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!Scanned.Add(assembly) || assembly.IsDynamic || assembly == typeof(ResourceTable).Assembly)
                    continue;
                var name = assembly.GetName().Name ?? string.Empty;
                if (name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal))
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
                foreach (var type in types)
                {
                    if ((type.Name != "Resource" && type.Name != "ResourceConstant") || type.IsNested)
                        continue;
                    foreach (var nested in type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                        AddFields(ResourceType(nested.Name), nested);
                }
            }
        }

        private static void AddFields(string type, Type holder)
        {
            foreach (var field in holder.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
            {
                var value = field.IsLiteral ? field.GetRawConstantValue() : field.GetValue(null);
                if (value is int id)
                {
                    if (type == "styleable")
                        continue;
                    ById.TryAdd(id, (type, field.Name));
                    ByName.TryAdd((type, field.Name), id);
                }
                else if (value is int[] array)
                {
                    Arrays.TryAdd((type, field.Name), array);
                }
            }
        }
    }
}
