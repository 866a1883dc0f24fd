// Stand-in for the app's backend servers: JSON in and out with Newtonsoft.Json and the DTOs' own
// attributes, as the app's Refit settings (plain JsonSerializerSettings) read and write it.
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanmerio.Backend;

public static class Wire
{
    public static readonly JsonSerializerSettings Settings = new();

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
