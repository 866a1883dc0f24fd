/*
 * Wraps one OrderDto under the JSON key order.
 */
using Newtonsoft.Json;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Profile.Orders.Enums;

namespace Lanmerio.Common.Profile.Orders.Dto;

public class OrderApiDto
{
    [JsonProperty("order")] public OrderDto Order { get; set; }
}
