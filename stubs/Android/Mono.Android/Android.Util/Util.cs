// Stand-in for the Android host (Mono.Android): android.util: the attribute set of a layout element, the
// display metrics of a plain phone screen, unit conversion, Log (to the console), SparseArray.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Util
{
    [Register("android/util/AttributeSet")]
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }

        string GetAttributeName(int index);

        string GetAttributeValue(int index);

        string GetAttributeValue(string namespaceUri, string name);

        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
    }

    /// <summary>Stand-in-only: the attributes of one layout XML element, by local name (android:text -> "text").</summary>
    public sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        private readonly List<(string ns, string name, string value)> _attributes;

        public XmlAttributeSet(IEnumerable<(string ns, string name, string value)> attributes) => _attributes = attributes.ToList();

        public int AttributeCount => _attributes.Count;

        public string GetAttributeName(int index) => _attributes[index].name;

        public string GetAttributeValue(int index) => _attributes[index].value;

        public string GetAttributeValue(string namespaceUri, string name)
        {
            foreach (var attribute in _attributes)
            {
                if (attribute.name == name && (namespaceUri == null || attribute.ns == namespaceUri))
                    return attribute.value;
            }
            return null;
        }

        public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue)
        {
            var id = Android.Content.Res.ResourceTable.ResolveReference(GetAttributeValue(namespaceUri, attribute));
            return id != 0 ? id : defaultValue;
        }
    }

    [Register("android/util/DisplayMetrics")]
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These fixed figures describe one phone screen; on Android the metrics obtained from
        /// resources describe the device's real display.
        /// </summary>
        public float Density { get; set; } = 2.625f;

        public float ScaledDensity { get; set; } = 2.625f;

        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 2340;

        public float Xdpi { get; set; } = 420f;
    }

    public enum DisplayMetricsDensity
    {
        Default = 160,
        Medium = 160,
        High = 240,
        Xhigh = 320,
        Xxhigh = 480,
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    [Register("android/util/TypedValue")]
    public class TypedValue : Java.Lang.Object
    {
        public int Data;

        public int ResourceId;

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                // Any unit not listed returns the value unchanged, Px included; Android gives 0
                // for an unknown unit.
                default: return value;
            }
        }
    }

    [Register("android/util/Log")]
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        public static int Verbose(string tag, string msg) => Write("V", tag, msg);

        private static int Write(string level, string tag, string msg)
        {
            // Lines go to standard error, not to the system log, and the return is the message's
            // character count, 0 for null, where Android returns the bytes written.
            Console.Error.WriteLine($"{level}/{tag}: {msg}");
            return msg?.Length ?? 0;
        }
    }

    [Register("android/util/Property")]
    public abstract class Property : Java.Lang.Object
    {
        protected Property(string name) => Name = name;

        public string Name { get; }

        public abstract Java.Lang.Object Get(Java.Lang.Object @object);

        /// <summary>
        /// The body is empty, so a set is silently dropped; Android's default Set throws
        /// UnsupportedOperationException for a read-only property.
        /// </summary>
        public virtual void Set(Java.Lang.Object @object, Java.Lang.Object value)
        {
        }
    }

    [Register("android/util/Size")]
    public sealed class Size : Java.Lang.Object
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    [Register("android/util/SparseArray")]
    public class SparseArray<E> : Java.Lang.Object
    {
        private readonly SortedList<int, E> _items = new SortedList<int, E>();

        public void Put(int key, E value) => _items[key] = value;

        public E Get(int key) => _items.TryGetValue(key, out var value) ? value : default;

        public void Remove(int key) => _items.Remove(key);

        public int Size() => _items.Count;

        public E ValueAt(int index) => _items.Values[index];

        public void Clear() => _items.Clear();
    }
}
