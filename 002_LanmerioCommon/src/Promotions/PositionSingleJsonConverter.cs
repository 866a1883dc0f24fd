/*
 * Reads a JSON value's text, or null for a null token, and turns it into a promotion position
 * through PositionConverter; CanConvert accepts every type.
 */
using Newtonsoft.Json;
using System;
using Lanmerio.Common.AdminTool;

namespace Lanmerio.Common.Promotions;

public sealed class PositionSingleJsonConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        return PositionConverter.FromStringToPromotionPosition(reader.Value?.ToString());
    }

    public override bool CanConvert(Type objectType)
    {
        return true;
    }
}
