/*
 * Wraps a list of orders under the orders key, together with an integer range value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders.Dto;

public class OrdersDto
{
    [JsonProperty("orders")]
    public List<OrderDto> Orders { get; set; }

    [JsonProperty("range")]
    public int Range { get; set; }
}
