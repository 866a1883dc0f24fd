// Stand-in for the Android host (Mono.Android): Java.Interop's [Export], which exposes a method to Java.
using System;

namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
        /// <summary>A checked cast; the peer is already the .NET object here.</summary>
        public static TResult JavaCast<TResult>(this Android.Runtime.IJavaObject instance) where TResult : class, Android.Runtime.IJavaObject =>
            instance == null ? null : (TResult)(object)instance;
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }

        public ExportAttribute(string name) => Name = name;

        public string Name { get; }
    }
}
