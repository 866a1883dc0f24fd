/*
 * Reads JSON values as booleans for Json.NET, accepting a real boolean or the string flag Y.
 * Because CanWrite is false, Json.NET writes values itself and never calls WriteJson.
 */
using System;
using Newtonsoft.Json;

namespace Lanmerio.Common.Common
{
    public class JsonBoolConverter : JsonConverter
    {
        private const string YES_VALUE = "Y";

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var value = reader.Value;
            if (value == null)
            {
                return false;
            }

            if (value is bool boolValue)
            {
                return boolValue;
            }

            // The comparison is exact, so y, N, Yes, numbers and any other token yield false, as
            // does a null token.
            if (value is string stringValue && YES_VALUE == stringValue)
            {
                return true;
            }

            return false;
        }

        public override bool CanConvert(Type typeToConvert)
        {
            return typeToConvert == typeof(string) || typeToConvert == typeof(bool);
        }
    }
}
