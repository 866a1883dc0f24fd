// Stand-in for the Android host (Mono.Android): android.os.Bundle, a string-keyed map of values.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    [Register("android/os/Bundle")]
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            if (other != null)
                PutAll(other);
        }

        public int Size() => _values.Count;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void Remove(string key) => _values.Remove(key);

        public void Clear() => _values.Clear();

        public void PutAll(Bundle other)
        {
            foreach (var pair in other._values)
                _values[pair.Key] = pair.Value;
        }

        /// <summary>
        /// Gives the .NET value as stored, such as a boxed int, not a Java.Lang.Object wrapper as
        /// in Android.
        /// </summary>
        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public void PutInt(string key, int value) => _values[key] = value;

        public int GetInt(string key) => GetInt(key, 0);

        public int GetInt(string key, int defaultValue) => _values.TryGetValue(key, out var value) && value is int i ? i : defaultValue;

        public void PutLong(string key, long value) => _values[key] = value;

        public void PutDouble(string key, double value) => _values[key] = value;

        public double GetDouble(string key, double defaultValue = 0) => _values.TryGetValue(key, out var value) && value is double d ? d : defaultValue;

        public void PutString(string key, string value) => _values[key] = value;

        public string GetString(string key) => Get(key) as string;

        public string GetString(string key, string defaultValue) => Get(key) as string ?? defaultValue;

        public void PutBoolean(string key, bool value) => _values[key] = value;

        public bool GetBoolean(string key) => GetBoolean(key, false);

        public bool GetBoolean(string key, bool defaultValue) => _values.TryGetValue(key, out var value) && value is bool b ? b : defaultValue;

        public void PutBundle(string key, Bundle value) => _values[key] = value;

        public Bundle GetBundle(string key) => Get(key) as Bundle;

        public override string ToString() => "Bundle[" + string.Join(", ", _values) + "]";
    }
}
