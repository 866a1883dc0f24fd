using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Answer to choosing the customer's shop: whether the cart changed with it.
    /// </summary>
    public class SetShopResponse
    {
        [JsonProperty("basketChanged")]
        public bool BasketChanged { get; set; }
    }
}
