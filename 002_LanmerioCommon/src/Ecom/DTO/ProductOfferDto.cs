using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// A cart line with the quantity to put in the cart.
    /// </summary>
    public class ProductOfferDto : ProductOfferBaseDto
    {
        [JsonProperty("count")]
        public double Count { get; set; }

        [JsonProperty("basketStep")]
        public double BasketStep { get; set; }
    }
}
