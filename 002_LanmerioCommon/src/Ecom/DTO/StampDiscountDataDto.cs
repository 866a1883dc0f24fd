/*
 * Decimal stamp balance with a count text and the items; Items starts empty, so an absent key
 * leaves it empty, not null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class StampDiscountDataDto
    {
        [JsonProperty("stamps")]
        public decimal Stamps { get; set; }

        [JsonProperty("countDescription")]
        public string CountDescription { get; set; }

        [JsonProperty("items")]
        public List<StampDiscountItemDto> Items { get; set; } = new();
    }
}
