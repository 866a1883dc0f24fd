using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.Models
{
    /// <summary>
    /// Maps section of the app settings.
    /// </summary>
    public class YandexMapsModel
    {
        [JsonProperty("api_key")]
        public string ApiKey { get; set; }
    }
}
