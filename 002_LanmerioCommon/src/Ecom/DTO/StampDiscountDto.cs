using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// The stamps collected and the products they can be spent on.
    /// </summary>
    public class StampDiscountDto
    {
        [JsonProperty("data")]
        public StampDiscountDataDto Data { get; set; }
    }
}
