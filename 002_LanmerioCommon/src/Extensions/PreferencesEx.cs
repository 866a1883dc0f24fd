/*
 * Stores and reads values in MAUI Preferences as strings, optionally under a shared container
 * name; each method picks the overload with or without that name. A value saved with a lifespan is
 * wrapped in TimedPreference and is dropped on the first read after it expires. Get also reads the
 * plain JSON written by the untimed Set. Enums are stored as int, and booleans as their
 * JSON-encoded text.
 */
using Lanmerio.Common.Common;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace Lanmerio.Common.Extensions
{
    public static class PreferencesEx
    {
        public static T? Get<T>(string key, string? sharedName = null) where T : class
        {
            // A missing key yields null here, and Get returns null without parsing anything.
            string? dataAsString = sharedName == null ? Microsoft.Maui.Storage.Preferences.Get(key, null) : Microsoft.Maui.Storage.Preferences.Get(key, null, sharedName);
            if (dataAsString == null)
            {
                return null;
            }

            T? value = default(T);
            // The timed wrapper is tried first; when the text does not parse as one, it is read as
            // plain JSON of T.
            if (JsonHelper.TryParseJson(dataAsString, out TimedPreference<T>? data))
            {
                // Expiration is compared with UtcNow. An expired entry is removed from storage and
                // null is returned, so the next read finds no key.
                if (data!.Expiration > DateTime.UtcNow)
                {
                    value = data!.Value;
                }
                else
                {
                    if (sharedName == null)
                    {
                        Microsoft.Maui.Storage.Preferences.Remove(key);
                    }
                    else
                    {
                        Microsoft.Maui.Storage.Preferences.Remove(key, sharedName);
                    }
                }
            }
            else
            {
                value = JsonConvert.DeserializeObject<T>(dataAsString);
            }

            return value;
        }

        public static T? Set<T>(string key, T? value, string? sharedName = null)
        {
            string dataAsString = JsonConvert.SerializeObject(value);
            if (sharedName == null)
            {
                Microsoft.Maui.Storage.Preferences.Set(key, dataAsString);
            }
            else
            {
                Microsoft.Maui.Storage.Preferences.Set(key, dataAsString, sharedName);
            }

            return value;
        }

        public static T? Set<T>(string key, T? value, TimeSpan lifeSpan, string? sharedName = null)
        {
            // Wraps the value with lifeSpan so that Get can test it for expiry; the caller gets
            // back the plain value, not the wrapper.
            string dataAsString = JsonConvert.SerializeObject(new TimedPreference<T>(value, lifeSpan));
            if (sharedName == null)
            {
                Microsoft.Maui.Storage.Preferences.Set(key, dataAsString);
            }
            else
            {
                Microsoft.Maui.Storage.Preferences.Set(key, dataAsString, sharedName);
            }

            return value;
        }

        public static T GetEnum<T>(string key, T defaulValue, string? sharedName = null) where T : Enum
        {
            // int.MinValue marks a missing key, so a stored value equal to int.MinValue also
            // yields defaulValue.
            int result = sharedName == null ?
                Microsoft.Maui.Storage.Preferences.Get(key, int.MinValue) :
                Microsoft.Maui.Storage.Preferences.Get(key, int.MinValue, sharedName);

            if (result == int.MinValue)
            {
                return defaulValue;
            }

            // Unboxing through object requires the enum's underlying type to be int.
            return (T)(object)result;
        }

        public static T SetEnum<T>(string key, T value, string? sharedName = null) where T : Enum
        {
            int enumValue = Convert.ToInt32(value);
            if (sharedName == null)
            {
                Microsoft.Maui.Storage.Preferences.Set(key, enumValue);
            }
            else
            {
                Microsoft.Maui.Storage.Preferences.Set(key, enumValue, sharedName);
            }

            return value;
        }

        public static bool? GetBool(string key, string? sharedName = null)
        {
            // Reads through Get<string>, so a missing key or text that is not a boolean gives null
            // rather than false.
            string? value = sharedName == null
                ? Get<string>(key)
                : Get<string>(key, sharedName);
            return bool.TryParse(value, out bool result) ? result : null;
        }

        public static bool SetBool(string key, bool value, string? sharedName = null)
        {
            // Stores the text "True" or "False" as a JSON string, the form Get<string>
            // deserializes; bool.TryParse accepts it regardless of case.
            string dataAsString = JsonConvert.SerializeObject(value.ToString());
            if (sharedName == null)
            {
                Microsoft.Maui.Storage.Preferences.Set(key, dataAsString);
            }
            else
            {
                Microsoft.Maui.Storage.Preferences.Set(key, dataAsString, sharedName);
            }

            return value;
        }
    }
}
