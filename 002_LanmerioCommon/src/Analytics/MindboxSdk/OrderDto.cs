/*
 * Newtonsoft.Json shapes for an order payload. A customer, carrying only an optional
 * authentication ticket, is sent next to the order. The order has its delivery order id, delivery
 * cost, delivery custom fields, area, product lines and contact details. Each line nests its
 * product id, its price and quantity, and a list of discounts; a discount can point to an external
 * promo action or a promo code. Properties marked NullValueHandling.Ignore leave out their key
 * when null. Other null properties follow the serializer's settings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Analytics.MindboxSdk;

public class OrderMindboxDto
{
    [JsonProperty("customer")]
    public CustomerDto Customer { get; set; } = null!;

    [JsonProperty("order")]
    public OrderDto Order { get; set; } = null!;
}

public class CustomerDto
{
    [JsonProperty("authenticationTicket")]
    public string? AuthenticationTicket { get; set; }
}

public class OrderDto
{
    [JsonProperty("ids")]
    public OrderIdsDto Ids { get; set; } = null!;
    
    [JsonProperty("deliveryCost")]
    public double? DeliveryCost { get; set; }

    [JsonProperty("customFields")]
    public CustomFieldsDto CustomFields { get; set; } = null!;
    
    [JsonProperty("area")]
    public AreaDto Area { get; set; } = null!;

    [JsonProperty("lines")]
    public List<LineDto> Lines { get; set; } = null!;
    
    [JsonProperty("email")]
    public string? Email { get; set; }
    
    [JsonProperty("mobilePhone")]
    public string? MobilePhone { get; set; }
}

public class AreaDto
{
    [JsonProperty("ids")]
    public AreaIdsDto Ids { get; set; } = null!;
}

public class AreaIdsDto
{
    [JsonProperty("externalId")]
    public string ExternalId { get; set; } = null!;
}

public class CustomFieldsDto
{
    [JsonProperty("lanmerioDeliveryAddress")]
    public string? LanmerioDeliveryAddress { get; set; }

    [JsonProperty("lanmerioDeliveryDate")]
    public string? LanmerioDeliveryDate { get; set; }

    [JsonProperty("lanmerioDeliveryPoint")]
    public string? LanmerioDeliveryPoint { get; set; }
    
    /// <summary>
    /// A long that is not nullable, so a delivery type is always written, as 0 if nobody sets it.
    /// </summary>
    [JsonProperty("lanmerioDeliveryType")]
    public long LanmerioDeliveryType { get; set; }
}

public class OrderIdsDto
{
    [JsonProperty("lanmerioDeliveryOrderId")]
    public string LanmerioDeliveryOrderId { get; set; } = null!;
}

public class LineDto
{
    [JsonProperty("basePricePerItem")]
    public double? BasePricePerItem { get; set; }
    
    [JsonProperty("quantity")]
    public double? Quantity { get; set; }
    
    /// <summary>
    /// When QuantityType is null the "quantityType" key is left out entirely instead of being sent
    /// as null.
    /// </summary>
    [JsonProperty("quantityType", NullValueHandling = NullValueHandling.Ignore)]
    public string QuantityType { get; set; }
    
    [JsonProperty("discounts")]
    public List<DiscountDto> Discounts { get; set; }

    [JsonProperty("product")]
    public ProductDto Product { get; set; } = null!;
}

public class DiscountDto
{
    [JsonProperty("type")]
    public string Type { get; set; } = null!;
    
    /// <summary>
    /// Reuses the AreaDto shape, so a set promo action serializes as {"ids":{"externalId":...}};
    /// when null, the key is dropped.
    /// </summary>
    [JsonProperty("externalPromoAction", NullValueHandling = NullValueHandling.Ignore)]
    public AreaDto? ExternalPromoAction { get; set; }
    
    /// <summary>
    /// The discount amount is a string, unlike the numeric price and quantity fields on the line.
    /// </summary>
    [JsonProperty("amount")]
    public string Amount { get; set; }
    
    /// <summary>
    /// When PromoCode is null the "promoCode" key is left out, the same way as for the external
    /// promo action.
    /// </summary>
    [JsonProperty("promoCode", NullValueHandling = NullValueHandling.Ignore)]
    public PromoCodeDto PromoCode { get; set; }
}

public class PromoCodeDto
{
    [JsonProperty("ids")]
    public PromoCodeIdsDto Ids { get; set; }
}

public class PromoCodeIdsDto
{
    [JsonProperty("code")]
    public string Code { get; set; } = null!;
}

public class ProductDto
{
    [JsonProperty("ids")]
    public ProductIdsDto Ids { get; set; } = null!;
}

public class ProductIdsDto
{
    [JsonProperty("lanmerioExternalSystem")]
    public string LanmerioExternalSystem { get; set; } = null!;
}
