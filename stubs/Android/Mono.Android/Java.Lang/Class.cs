// Stand-in for the Android host (Mono.Android): java.lang.Class and ClassLoader. A class is named by the
// Java name its [Register] gives, else by the .NET full name; ForName finds the type again from any
// loaded assembly.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
    [Register("java/lang/Class")]
    public sealed class Class : Object
    {
        private static readonly ConcurrentDictionary<string, Type> ByName = new ConcurrentDictionary<string, Type>();

        private Class(Type type)
        {
            Type = type;
            var register = type.GetCustomAttribute<RegisterAttribute>(false);
            Name = register != null && register.Name.Contains('/') ? register.Name.Replace('/', '.') : type.FullName;
            ByName[Name] = type;
        }

        /// <summary>Stand-in-only: the .NET type this class stands for.</summary>
        public Type Type { get; }

        public string Name { get; }

        /// <summary>
        /// Java gives a different canonical name for nested and array classes; here it is always
        /// Name.
        /// </summary>
        public string CanonicalName => Name;

        public ClassLoader ClassLoader => ClassLoader.SystemClassLoader;

        /// <summary>
        /// Each call makes a new Class object, whereas Java gives one object per class; compare
        /// with Equals, not ==.
        /// </summary>
        public static Class FromType(Type type) => new Class(type);

        public static Class ForName(string className)
        {
            var type = FindType(className) ?? throw new ClassNotFoundException(className);
            return new Class(type);
        }

        /// <summary>A method declared on this class itself (not inherited), any access, by name and parameter classes.</summary>
        public Reflect.Method GetDeclaredMethod(string name, params Class[] parameterTypes)
        {
            var types = Array.ConvertAll(parameterTypes ?? Array.Empty<Class>(), c => c.Type);
            var method = Type.GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null)
                ?? throw new NoSuchMethodException(name + " [" + string.Join(", ", (object[])parameterTypes ?? Array.Empty<object>()) + "]");
            return new Reflect.Method(method);
        }

        /// <summary>A field declared on this class itself (not inherited), any access, by name.</summary>
        public Reflect.Field GetDeclaredField(string name)
        {
            var field = Type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                ?? throw new NoSuchFieldException(name);
            return new Reflect.Field(field);
        }

        public override string ToString() => "class " + Name;

        public override bool Equals(object obj) => obj is Class other && other.Type == Type;

        public override int GetHashCode() => Type.GetHashCode();

        internal static Type FindType(string className)
        {
            if (className == null)
                return null;
            if (ByName.TryGetValue(className, out var known))
                return known;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(className, false);
                if (type != null)
                    return ByName[className] = type;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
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
                    var register = type.GetCustomAttribute<RegisterAttribute>(false);
                    // A type with no [Register] also matches its .NET full name ignoring case,
                    // unlike Java's Class.forName, which is case-sensitive.
                    if (register != null && register.Name.Replace('/', '.') == className
                        || register == null && string.Equals(type.FullName, className, StringComparison.OrdinalIgnoreCase))
                        return ByName[className] = type;
                }
            }
            return null;
        }
    }

    [Register("java/lang/NoSuchMethodException")]
    public class NoSuchMethodException : Exception
    {
        public NoSuchMethodException(string message) : base(message)
        {
        }
    }

    [Register("java/lang/NoSuchFieldException")]
    public class NoSuchFieldException : Exception
    {
        public NoSuchFieldException(string message) : base(message)
        {
        }
    }

    [Register("java/lang/ClassLoader")]
    public class ClassLoader : Object
    {
        public static ClassLoader SystemClassLoader { get; } = new ClassLoader();
    }
}
