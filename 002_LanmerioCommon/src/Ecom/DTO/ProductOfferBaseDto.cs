using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// A cart line as sent to the cart: the offer, its product and chosen modifications.
    /// </summary>
    public class ProductOfferBaseDto
    {
        [JsonProperty("offerId")]
        public long? OfferId { get; set; }

        [JsonProperty("productId")]
        public long? ProductId { get; set; }

        [JsonProperty("selectedModifications")]
        public List<SelectedModificationDto> SelectedModifications { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }
    }
}
