using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Address.DTO;

/// <summary>
/// The shop the receive methods were computed for.
/// </summary>
public class ReceiveMethodsResponseShopDTO
{
    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;
}
