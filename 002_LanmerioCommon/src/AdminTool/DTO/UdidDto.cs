using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.DTO
{
    /// <summary>
    /// Key the admin tool issues for a device udid; sent back as the Authorization header.
    /// </summary>
    public class UdidDto
    {
        [JsonProperty("key")]
        public string Key { get; set; }
    }
}
