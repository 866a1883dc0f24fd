/*
 * Cart request carrying offers plus a canChangeOffer flag; both keys are required and non-null.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public sealed class CartItemRequest
    {
        [JsonProperty("canChangeOffer", Required = Required.Always)]
        public bool CanChangeOffer { get; set; }

        [JsonProperty("items", Required = Required.Always)]
        public ProductOfferDto[] Items { get; set; }
    }
}
