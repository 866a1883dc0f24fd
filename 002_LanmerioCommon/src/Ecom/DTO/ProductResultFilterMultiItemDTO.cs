/*
 * One selectable option of a filter, as listed in ProductFilterDto.Items: name, code, an optional
 * disabled flag, an active flag and a product counter.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class ProductResultFilterMultiItemDTO
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("disabled")]
        public bool? Disabled { get; set; }

        [JsonProperty("isForActive")]
        public bool IsForActive { get; set; }

        [JsonProperty("counter")]
        public int Counter { get; set; }
    }
}
