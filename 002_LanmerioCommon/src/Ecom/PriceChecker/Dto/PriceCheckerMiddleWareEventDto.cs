/*
 * JSON shape of a named event whose "value" object carries client id, store id, device and
 * operating system as strings under snake_case keys.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.PriceChecker.Dto;

public class PriceCheckerMiddleWareEventDtoAfterOpenPricechecker
{
    [JsonProperty("name")]
    public string Name { get; set; }
    [JsonProperty("value")]
    public ValueAfterOpenPricecheckerDto ValueDto { get; set; }
}

public class ValueAfterOpenPricecheckerDto
{
    [JsonProperty("client_id")]
    public string ClientId { get; set; }
    [JsonProperty("store_id")]
    public string StoreId { get; set; }
    [JsonProperty("device")]
    public string Device { get; set; }
    [JsonProperty("operating_system")]
    public string OperatingSystem { get; set; }
}
