/*
 * Describes one delivery of an order as JSON: its date, its time as text, the address, the
 * delivery method, the recipient and the products going in it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Lanmerio.Common.Profile.Orders.Enums;

namespace Lanmerio.Common.Profile.Orders.Dto;

public class DeliveryDto
{
    [JsonProperty("delivery_date")]
    public DateTime DeliveryDate { get; set; }
    
    [JsonProperty("delivery_time")]
    public string DeliveryTime { get; set; }
    
    [JsonProperty("delivery_address")]
    public DeliveryAddressDto AddressInfo { get; set; }
    
    [JsonProperty("delivery_method")]
    public DeliveryMethod DeliveryMethod { get; set; }
    
    [JsonProperty("reciever")]
    public RecieverDto Reciever { get; set; }
    
    [JsonProperty("products")]
    public List<ProductDto> Products { get; set; }
}
