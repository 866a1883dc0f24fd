using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// A payment method offered at checkout, with the sum and number of items paid with it.
    /// </summary>
    public class PaymentMethodDto
    {
        [JsonProperty("sum")]
        public decimal Sum { get; set; }

        [JsonProperty("itemsCount")]
        public int ItemsCount { get; set; }

        [JsonProperty("isActive")]
        public bool IsActive { get; set; }

        [JsonProperty("isVisible")]
        public bool IsVisible { get; set; }
    }
}
