/*
 * Cart request carrying a merchant string and offers; both JSON keys are required and must be
 * non-null.
 */
using Lanmerio.Common.Ecom.ProducModels;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class CartItemNotAuthRequest
    {
        [JsonProperty("merchant", Required = Required.Always)]
        public string Merchant { get; set; }

        [JsonProperty("items", Required = Required.Always)]
        public ProductOfferDto[] Items { get; set; }
    }
}
