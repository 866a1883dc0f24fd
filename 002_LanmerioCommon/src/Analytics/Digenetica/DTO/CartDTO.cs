/*
 * Body of the cart view event, with one item per product offer. Money values are strings formatted
 * with two decimals.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.Digenetica.DTO;

internal class CartDTO: BaseEventDTO
{
    [JsonProperty("cartId")]
    public string CartId { get; set; }
    
    [JsonProperty("total")]
    public string Total { get; set; }
    
    [JsonProperty("subtotal")]
    public string Subtotal { get; set; }
    
    [JsonProperty("cartItems")]
    public List<CartItemDTO> CartItems { get; set; }
}

internal class CartItemDTO
{
    
    [JsonProperty("productId")]
    public string? ProductId { get; set; }
    
    [JsonProperty("productName")]
    public string ProductName { get; set; }
    
    /// <summary>
    /// AllowNull requires the key on deserialization but accepts null. No shown code sets SKU, so
    /// it is sent as null.
    /// </summary>
    [JsonProperty("sku", Required = Required.AllowNull)]
    public string SKU { get; set; } = null;

    [JsonProperty("price")]
    public string Price { get; set; }
    
    [JsonProperty("salePrice")]
    public string SalePrice { get; set; }
    
    /// <summary>
    /// Quantity is a JSON number, unlike the string money fields.
    /// </summary>
    [JsonProperty("quantity")]
    public double Quantity { get; set; }
    
    [JsonProperty("subtotal")]
    public string Subtotal { get; set; }
}
