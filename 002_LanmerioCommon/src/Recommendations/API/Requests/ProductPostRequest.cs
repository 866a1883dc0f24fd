using Newtonsoft.Json;

namespace Lanmerio.Common.Recommendations.API.Requests;

/// <summary>
/// Product data sent to the recommendation backend so it knows the product it is told about.
/// </summary>
public class ProductPostRequest
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("price")]
    public double Price { get; set; }

    [JsonProperty("isAvailable")]
    public bool IsAvailable { get; set; }

    [JsonProperty("categoryPath")]
    public string CategoryPath { get; set; }
}
