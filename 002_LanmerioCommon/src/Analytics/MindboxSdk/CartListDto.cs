/*
 * Newtonsoft.Json shapes for a cart list payload. Each entry pairs a product, identified only by
 * its lanmerioExternalSystem id, with a count and a per-item price.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.MindboxSdk;

public class CartListMindboxDto
{
    [JsonProperty("productList")]
    public List<ProductList> ProductList { get; set; } = null!;
}

public class ProductList
{
    [JsonProperty("product")]
    public Product Product { get; set; } = null!;

    /// <summary>
    /// Count is a double, so a fractional quantity is written as it is.
    /// </summary>
    [JsonProperty("count")]
    public double Count { get; set; }

    [JsonProperty("pricePerItem")]
    public double PricePerItem { get; set; }
}

public class Product
{
    [JsonProperty("ids")]
    public Ids Ids { get; set; } = null!;
}

public class Ids
{
    [JsonProperty("lanmerioExternalSystem")]
    public string LanmerioExternalSystem { get; set; } = null!;
}
