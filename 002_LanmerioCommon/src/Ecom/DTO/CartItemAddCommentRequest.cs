/*
 * Request body that sends cart offers under "items", which must be present and non-null.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class CartItemAddCommentRequest
    {
        [JsonProperty("items", Required = Required.Always)]
        public ProductOfferBaseDto[] Items { get; set; }
    }
}
