// Stand-in for the app's backend servers: JSON in and out with Newtonsoft.Json and the DTOs' own
// attributes, as the app's Refit settings (plain JsonSerializerSettings) read and write it.
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Lanmerio.Backend;

public static class Wire
{
    public static readonly JsonSerializerSettings Settings = new() { ContractResolver = new WireResolver() };

    /// <summary>
    /// The app's EnumMemberJsonConverter reads only the enum's wire strings but writes numbers, and its
    /// PositionSingleJsonConverter (promotion positions) writes nothing; the server sends the strings,
    /// so their writing side is swapped for one that writes them.
    /// </summary>
    private sealed class WireResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization)
        {
            var property = base.CreateProperty(member, serialization);
            property.Converter = EnumAsWireString.Over(property.Converter);
            property.ItemConverter = EnumAsWireString.Over(property.ItemConverter);
            return property;
        }
    }

    private sealed class EnumAsWireString(JsonConverter reader) : JsonConverter
    {
        public static JsonConverter Over(JsonConverter c) =>
            c is Lanmerio.Common.Promotions.PositionSingleJsonConverter || c != null && c.GetType().IsGenericType && c.GetType().GetGenericTypeDefinition() == typeof(Lanmerio.Common.Common.EnumMemberJsonConverter<>) ? new EnumAsWireString(c) : c;

        public override bool CanConvert(Type objectType) => reader.CanConvert(objectType);

        public override object ReadJson(JsonReader r, Type objectType, object existingValue, JsonSerializer serializer) =>
            reader.ReadJson(r, objectType, existingValue, serializer);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is Enum) new StringEnumConverter().WriteJson(writer, value, serializer);
            else writer.WriteValue(value);
        }
    }

    public static IResult Json(object value, int status = 200) =>
        Results.Text(JsonConvert.SerializeObject(value, Settings), "application/json", null, status);

    public static IResult Ok() => Json(new { });

    public static async Task<T> Read<T>(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        var text = await reader.ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? default : JsonConvert.DeserializeObject<T>(text, Settings);
    }

    public static Task<JToken> Read(HttpRequest request) => Read<JToken>(request);

    public static string Header(HttpRequest request, string name) =>
        request.Headers.TryGetValue(name, out var v) ? v.ToString() : null;

    public static string Query(HttpRequest request, string name) =>
        request.Query.TryGetValue(name, out var v) ? v.ToString() : null;

    public static int QueryInt(HttpRequest request, string name, int fallback) =>
        int.TryParse(Query(request, name), out var i) ? i : fallback;
}
