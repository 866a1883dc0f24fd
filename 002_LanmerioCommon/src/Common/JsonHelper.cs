/*
 * Attempts to deserialize a string with Json.NET and reports errors as a false result instead of
 * an exception.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Common
{
    public static class JsonHelper
    {
        public static bool TryParseJson<T>(this string @this, out T result)
        {
            var success = true;
            var settings = new JsonSerializerSettings
            {
                Error = (sender, args) =>
                {
                    success = false;
                    args.ErrorContext.Handled = true;
                },
                MissingMemberHandling = MissingMemberHandling.Error
            };

            result = JsonConvert.DeserializeObject<T>(@this, settings);
            // A literal JSON null deserializes to null and so also returns false.
            return success && result != null;
        }
    }
}
