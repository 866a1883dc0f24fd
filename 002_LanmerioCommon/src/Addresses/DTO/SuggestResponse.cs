using System.Collections.Generic;
using Lanmerio.Common.Ecom.DTO;
using Newtonsoft.Json;

namespace Lanmerio.Common.Addresses.DTO;

/// <summary>
/// Suggested addresses, best match first, in the backend's address shape.
/// </summary>
public class SuggestResponse
{
    [JsonProperty("suggestions")] public List<UserAddress> Suggestions { get; set; } = new();
}
