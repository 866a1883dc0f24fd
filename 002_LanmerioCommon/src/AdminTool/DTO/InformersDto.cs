/*
 * Holds the informer texts and the expiration link as the admin tool sends them, each left null
 * when its key is missing.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.DTO
{
    /// <summary>
    /// Texts of the stamps informers.
    /// </summary>
    public class InformersDto
    {
        [JsonProperty("product_stamps_informer")]
        public string ProductStampsInformer { get; set; }

        [JsonProperty("expiration_informer_text")]
        public string ExpirationInformerText { get; set; }

        [JsonProperty("expiration_informer_link")]
        public string ExpirationInformerLink { get; set; }
    }
}
