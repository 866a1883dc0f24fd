/*
 * Describes one order as read from JSON through Newtonsoft.Json. It maps snake_case keys onto
 * properties and nests shop, delivery, payment and pickup-point data. Only the deliveries key is
 * enforced during deserialization; any other missing key leaves its property at its default.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Profile.Orders.Enums;
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders.Dto;

public class OrderDto
{
    [JsonProperty("id")]
    public int? Id { get; set; }
    
    [JsonProperty("number")]
    public string? Number { get; set; }
    
    /// <summary>
    /// Non-nullable, so a missing created_at leaves default(DateTime) rather than null.
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; set; }
    
    [JsonProperty("price")]
    public decimal? Price { get; set; }
    
    [JsonProperty("delivery_price")]
    public decimal? DeliveryPrice { get; set; }

    [JsonProperty("used_points")]
    public int? UsedPoints { get; set; }
    
    [JsonProperty("products_price")]
    public decimal? ProductsOnlyPrice { get; set; }

    [JsonProperty("payment_status")]
    public PaymentStatus PaymentStatus { get; set; }

    [JsonProperty("awaiting_payment")]
    public bool AwaitingPayment { get; set; }

    /// <summary>
    /// Initialised to empty so a response without payment_url still yields a non-null string.
    /// </summary>
    [JsonProperty("payment_url")]
    public string PaymentUrl { get; set; } = string.Empty;

    [JsonProperty("status_for_customer")]
    public CustomerStatus CustomerStatus { get; set; }

    [JsonProperty("isAdult")]
    public bool IsAdult { get; set; }
    
    [JsonProperty("shop")]
    public ShopDto? Shop { get; set; }

    /// <summary>
    /// Required.Always makes deserialization throw when deliveries is missing or null. The null!
    /// initialiser only silences the nullable warning until the serializer assigns the list.
    /// </summary>
    [JsonProperty("deliveries", Required = Required.Always)]
    public List<DeliveryDto> Deliveries { get; set; } = null!;

    [JsonProperty("payments")]
    public List<PaymentDto> Payments { get; set; }
    
    [JsonProperty("inform_pvz")]
    public SelfPickupPointInfoDto selfPickupPointInfo { get; set; }

    [JsonProperty("cancellation_possibility")]
    public bool IsCancellationPossible { get; set; }
}
