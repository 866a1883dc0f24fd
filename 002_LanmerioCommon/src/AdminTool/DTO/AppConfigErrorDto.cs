using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.DTO
{
    /// <summary>
    /// One error of a refused app-config answer, e.g. code "update_required".
    /// </summary>
    public class AppConfigErrorDto
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
