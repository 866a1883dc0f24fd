using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Stock in the requested store, with the other shops holding the product.
    /// </summary>
    public class StockDto
    {
        [JsonProperty("qty")]
        public double? Qty { get; set; }

        [JsonProperty("storeId")]
        public int? StoreId { get; set; }

        [JsonProperty("shops")]
        public List<AvailableShopsDto> Shops { get; set; }

        [JsonProperty("priceFrom")]
        public double? PriceFrom { get; set; }

        [JsonProperty("notAvailable")]
        public bool? NotAvailable { get; set; }
    }
}
