/*
 * Maps one product line of an order from JSON, with quantities, prices, weight and chosen
 * modifications, and reuses the modification DTOs from the Ecom namespace.
 */
using System.Collections.Generic;
using Lanmerio.Common.Ecom.DTO;
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders.Dto;

public class ProductDto
{
    [JsonProperty("name")]
    public string Name { get; set; }

    /// <summary>
    /// Required.Default, used on several keys here, lets the key be missing or null, which is the
    /// same as a plain JsonProperty.
    /// </summary>
    [JsonProperty("image", Required = Required.Default)]
    public int? Image { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; }

    /// <summary>
    /// Quantities are double rather than integer, so fractional amounts parse without error.
    /// </summary>
    [JsonProperty("qty", Required = Required.Default)]
    public double? Qty { get; set; }

    [JsonProperty("price", Required = Required.Default)]
    public decimal? Price { get; set; }

    [JsonProperty("qty_init", Required = Required.Default)]
    public double? QtyInit { get; set; }

    [JsonProperty("price_init", Required = Required.Default)]
    public decimal? PriceInit { get; set; }

    [JsonProperty("weight", Required = Required.Default)]
    public double? Weight { get; set; }

    [JsonProperty("product_type_is_per_kilo", Required = Required.Default)]
    public bool? ProductTypeIsPerKilo { get; set; }

    /// <summary>
    /// Non-nullable, so a missing adult key reads as false.
    /// </summary>
    [JsonProperty("adult")]
    public bool Adult { get; set; }

    [JsonProperty("selected_modifications", Required = Required.Default)]
    public List<SelectedModificationDto> SelectedModifications { get; set; }

    [JsonProperty("modifications", Required = Required.Default)]
    public List<ProductModificationDto> Modifications { get; set; }

    [JsonProperty("item_id")]
    public int? ItemId { get; set; }

    [JsonProperty("source_item_id")]
    public int? SourceItemId { get; set; }

    [JsonProperty("dest_item_id")]
    public int? DestItemId { get; set; }
}
