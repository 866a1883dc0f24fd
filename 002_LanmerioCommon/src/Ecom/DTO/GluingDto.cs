using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// A glued variant of the product: its product code and the property values it differs by.
    /// </summary>
    public class GluingDto
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("properties")]
        public List<GluingPropertyDto> Properties { get; set; } = new();
    }
}
