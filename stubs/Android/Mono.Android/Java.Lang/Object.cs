// Stand-in for the Android host (Mono.Android): java.lang.Object, the base of every bound Java class. Here
// there is no Java VM: Handle is a plain non-zero id that Dispose clears, so "Handle == IntPtr.Zero" still
// tells a disposed peer.
using System;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
    [Register("java/lang/Object")]
    public class Object : IJavaObject, IDisposable
    {
        private static long _nextHandle;

        public Object()
        {
            Handle = new IntPtr(Interlocked.Increment(ref _nextHandle));
        }

        /// <summary>
        /// The transfer argument is ignored here; Mono.Android uses it to decide whether the JNI
        /// reference is kept, copied or released.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle == IntPtr.Zero ? new IntPtr(Interlocked.Increment(ref _nextHandle)) : handle;
        }

        public IntPtr Handle { get; private set; }

        public Class Class => Class.FromType(GetType());

        /// <summary>
        /// Mono.Android's Dispose also releases the JNI reference; here it only runs Dispose(bool)
        /// and clears Handle.
        /// </summary>
        public void Dispose()
        {
            if (Handle == IntPtr.Zero)
                return;
            Dispose(true);
            Handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static explicit operator int(Object value) => value is Boxed<int> i ? i.Value : value is Boxed<long> l ? (int)l.Value : value is Boxed<float> f ? (int)f.Value : throw new InvalidCastException();

        public static explicit operator long(Object value) => value is Boxed<long> l ? l.Value : (int)value;

        public static explicit operator float(Object value) => value is Boxed<float> f ? f.Value : value is Boxed<double> d ? (float)d.Value : (int)value;

        public static explicit operator double(Object value) => value is Boxed<double> d ? d.Value : (float)value;

        public static explicit operator bool(Object value) => value is Boxed<bool> b ? b.Value : throw new InvalidCastException();

        public static explicit operator string(Object value) => value?.ToString();

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static implicit operator Object(int value) => new Integer(value);

        public static implicit operator Object(long value) => new Long(value);

        public static implicit operator Object(bool value) => new Boolean(value);
    }

    /// <summary>A boxed .NET value (stand-in for the Java wrappers Integer, Long, Boolean).</summary>
    public class Boxed<T> : Object
    {
        public Boxed(T value) => Value = value;

        public T Value { get; }

        public override string ToString() => Value?.ToString();

        public override bool Equals(object obj) => obj is Boxed<T> other && Equals(other.Value, Value);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    public sealed class Integer : Boxed<int>
    {
        public Integer(int value) : base(value)
        {
        }

        public int IntValue() => Value;
    }

    public sealed class Long : Boxed<long>
    {
        public Long(long value) : base(value)
        {
        }
    }

    public sealed class Boolean : Boxed<bool>
    {
        public Boolean(bool value) : base(value)
        {
        }
    }
}
