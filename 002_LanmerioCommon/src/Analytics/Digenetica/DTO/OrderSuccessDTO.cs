/*
 * Body of the order success event, sent once per order. Its items are built from delivery products
 * rather than from cart offers.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.Digenetica.DTO;

internal class OrderSuccessDTO: BaseEventDTO
{
    [JsonProperty("orderId")]
    public string OrderId { get; set; }
    
    [JsonProperty("cartId")]
    public string CartId { get; set; }
    
    /// <summary>
    /// Holds the first payment's sum, or "0.00" when there are no payments.
    /// </summary>
    [JsonProperty("total")]
    public string Total { get; set; }
    
    [JsonProperty("subtotal")]
    public string Subtotal { get; set; }
    
    [JsonProperty("cartItems")]
    public List<CartItemDTO> CartItems { get; set; }
}
