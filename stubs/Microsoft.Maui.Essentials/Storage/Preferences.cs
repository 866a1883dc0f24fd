// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): Preferences,
// the app's small key-value settings, grouped by shared name. They are kept in preferences.json in
// FileSystem.AppDataDirectory, read once and written after every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Microsoft.Maui.Storage
{
    /// <summary>
    /// Keeps all values in one in-memory map from shared name to key, filled once from
    /// preferences.json and rewritten whole through a temporary file after a change. MAUI instead
    /// keeps them in the platform's own settings store and never creates a file in the app data
    /// folder.
    /// </summary>
    public static class Preferences
    {
        private const string DefaultSharedName = "";
        private static readonly object Sync = new object();
        private static Dictionary<string, Dictionary<string, JsonNode>> _store;

        public static bool ContainsKey(string key, string sharedName = null)
        {
            lock (Sync)
                return Load().TryGetValue(sharedName ?? DefaultSharedName, out var values) && values.ContainsKey(key);
        }

        public static void Remove(string key, string sharedName = null)
        {
            lock (Sync)
            {
                if (Load().TryGetValue(sharedName ?? DefaultSharedName, out var values) && values.Remove(key))
                    Save();
            }
        }

        public static void Clear(string sharedName = null)
        {
            lock (Sync)
            {
                if (Load().Remove(sharedName ?? DefaultSharedName))
                    Save();
            }
        }

        public static string Get(string key, string defaultValue, string sharedName = null) => GetValue(key, defaultValue, sharedName);
        public static bool Get(string key, bool defaultValue, string sharedName = null) => GetValue(key, defaultValue, sharedName);
        public static int Get(string key, int defaultValue, string sharedName = null) => GetValue(key, defaultValue, sharedName);
        public static long Get(string key, long defaultValue, string sharedName = null) => GetValue(key, defaultValue, sharedName);
        public static double Get(string key, double defaultValue, string sharedName = null) => GetValue(key, defaultValue, sharedName);
        public static float Get(string key, float defaultValue, string sharedName = null) => GetValue(key, defaultValue, sharedName);
        public static DateTime Get(string key, DateTime defaultValue, string sharedName = null) => GetValue(key, defaultValue, sharedName);
        /// <summary>
        /// Here any type that JSON can round-trip is accepted, while MAUI's generic Get and Set
        /// throw NotSupportedException for types outside a short fixed list.
        /// </summary>
        public static T Get<T>(string key, T defaultValue, string sharedName = null) => GetValue(key, defaultValue, sharedName);

        public static void Set(string key, string value, string sharedName = null) => SetValue(key, value, sharedName);
        public static void Set(string key, bool value, string sharedName = null) => SetValue(key, value, sharedName);
        public static void Set(string key, int value, string sharedName = null) => SetValue(key, value, sharedName);
        public static void Set(string key, long value, string sharedName = null) => SetValue(key, value, sharedName);
        public static void Set(string key, double value, string sharedName = null) => SetValue(key, value, sharedName);
        public static void Set(string key, float value, string sharedName = null) => SetValue(key, value, sharedName);
        public static void Set(string key, DateTime value, string sharedName = null) => SetValue(key, value, sharedName);
        public static void Set<T>(string key, T value, string sharedName = null) => SetValue(key, value, sharedName);

        private static T GetValue<T>(string key, T defaultValue, string sharedName)
        {
            lock (Sync)
            {
                if (!Load().TryGetValue(sharedName ?? DefaultSharedName, out var values)
                    || !values.TryGetValue(key, out var node) || node == null)
                    return defaultValue;
                try
                {
                    // DateTime keeps its kind through the round-trip ("o" format).
                    if (typeof(T) == typeof(DateTime))
                        return (T)(object)DateTime.Parse(node.GetValue<string>(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    return node.Deserialize<T>();
                }
                catch (Exception ex) when (ex is JsonException || ex is InvalidOperationException || ex is FormatException)
                {
                    // A value stored under this key with another type.
                    return defaultValue;
                }
            }
        }

        private static void SetValue<T>(string key, T value, string sharedName)
        {
            lock (Sync)
            {
                var store = Load();
                if (!store.TryGetValue(sharedName ?? DefaultSharedName, out var values))
                    store[sharedName ?? DefaultSharedName] = values = new Dictionary<string, JsonNode>();
                // As on the device, setting null removes the key.
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value is DateTime dateTime
                        ? JsonValue.Create(dateTime.ToString("o", CultureInfo.InvariantCulture))
                        : JsonSerializer.SerializeToNode(value);
                Save();
            }
        }

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        private static Dictionary<string, Dictionary<string, JsonNode>> Load()
        {
            if (_store != null)
                return _store;
            var path = FilePath;
            _store = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonNode>>>(File.ReadAllText(path))
                : null;
            return _store ??= new Dictionary<string, Dictionary<string, JsonNode>>();
        }

        private static void Save()
        {
            var path = FilePath;
            var temporary = path + ".tmp";
            File.WriteAllText(temporary, JsonSerializer.Serialize(_store));
            File.Move(temporary, path, overwrite: true);
        }
    }
}
