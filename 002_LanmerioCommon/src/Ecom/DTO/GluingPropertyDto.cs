/*
 * One property a glued variant differs by: its name, code and value, with its position taken from
 * the JSON key sort.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class GluingPropertyDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("sort")]
        public int SortOrder { get; set; }
    }
}
