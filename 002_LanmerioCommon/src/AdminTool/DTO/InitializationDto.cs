using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.DTO
{
    /// <summary>
    /// One answer at app start with the device key, the app settings and the extra promotions.
    /// </summary>
    public class InitializationDto
    {
        [JsonProperty("udid")]
        public UdidDto Udid { get; set; }

        [JsonProperty("app_config")]
        public AppConfigDto AppConfig { get; set; }

        [JsonProperty("extra_promotions")]
        public List<ExtraPromotionDto> ExtraPromotions { get; set; }
    }
}
