/*
 * Data-transfer shapes that Newtonsoft.Json fills from the receive-methods response, using the
 * JsonProperty names as keys. A data wrapper carries the store, the available methods with their
 * delivery details, and order cost limits.
 */
using System.Collections.Generic;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Address.DTO;

public class ReceiveMethodsResponseDTO
{
    [JsonProperty("data")]
    public ReceiveMethodsResponseDataDTO Data { get; set; }
}

public class ReceiveMethodsResponseDataDTO
{
    /// <summary>
    /// The JSON key purchase_method is read as a boolean flag that says whether a method is set; it
    /// is not a method value.
    /// </summary>
    [JsonProperty("purchase_method")]
    public bool IsReceiveMethodSet { get; set; }

    [JsonProperty("shop")]
    public ReceiveMethodsResponseShopDTO Store { get; set; }

    [JsonProperty("receiveMethods")]
    public List<ReceiveMethodsResponseReceiveMethodDTO> ReceiveMethods { get; set; }

    [JsonProperty("confines")]
    public ReceiveMethodsResponseConfinesDTO Confines { get; set; }
}

public class ReceiveMethodsResponseReceiveMethodDTO
{
    /// <summary>
    /// method_id is read directly into the ReceivingMethod enum, so the JSON value must match what
    /// that enum accepts.
    /// </summary>
    [JsonProperty("method_id")]
    public ReceivingMethod ReceiveMethod { get; set; }

    [JsonProperty("applied")]
    public bool IsSelectedMethod { get; set; }

    [JsonProperty("delivery_info")]
    public ReceiveMethodsResponseDeliveryInfoDTO DeliveryInfo { get; set; }
}

public class ReceiveMethodsResponseDeliveryInfoDTO
{
    /// <summary>
    /// Price and the cost limits below are nullable, so a missing or null JSON value stays null
    /// instead of becoming zero.
    /// </summary>
    [JsonProperty("price")]
    public decimal? Price { get; set; }

    /// <summary>
    /// The string fields start out empty, so a key absent from the JSON leaves an empty string. An
    /// explicit JSON null still overwrites it with null under Json.NET's default null handling.
    /// </summary>
    [JsonProperty("address_string")]
    public string Address { get; set; } = string.Empty;

    [JsonProperty("time")]
    public string Time { get; set; } = string.Empty;

    [JsonProperty("express_time")]
    public string ExpressTime { get; set; } = string.Empty;
}

public class ReceiveMethodsResponseConfinesDTO
{
    [JsonProperty("cost_min")]
    public decimal? MinCost { get; set; }

    [JsonProperty("cost_min_adult")]
    public decimal? MinAdultCost { get; set; }
}
