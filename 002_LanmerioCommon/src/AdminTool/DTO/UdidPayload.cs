using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.DTO
{
    /// <summary>
    /// Body of the udid and initialize requests; a device udid string converts to it directly.
    /// </summary>
    public class UdidPayload
    {
        [JsonProperty("udid")]
        public string Udid { get; set; }

        public static implicit operator UdidPayload(string udid) => new UdidPayload { Udid = udid };
    }
}
