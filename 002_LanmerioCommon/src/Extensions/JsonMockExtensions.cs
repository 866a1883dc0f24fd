/*
 * Loads a JSON file embedded in this library's assembly and deserializes it with Newtonsoft.Json.
 */
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace Lanmerio.Common.Extensions;

public static class JsonMockExtensions
{
    public static T GetJsonMockDto<T>(string fileName) where T : class
    {
        var assembly = typeof(JsonMockExtensions).GetTypeInfo().Assembly;

        // The resource name is the assembly name + "." + fileName; a missing resource gives a null
        // stream, and the StreamReader constructor throws.
        using (var stream = new StreamReader(assembly
            .GetManifestResourceStream(assembly.GetName().Name + "." + fileName)))
        {
            var json = stream.ReadToEnd();
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
