using Newtonsoft.Json;

namespace Lanmerio.Common.Recommendations;

/// <summary>
/// A product line of a placed order: code, name, line price and quantity.
/// </summary>
public class ProductShort
{
    [JsonProperty("lanmerioCode")]
    public long LanmerioCode { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    /// <summary>
    /// Price of the whole line (all units).
    /// </summary>
    [JsonProperty("price")]
    public decimal Price { get; set; }

    [JsonProperty("qty")]
    public decimal Qty { get; set; }
}
