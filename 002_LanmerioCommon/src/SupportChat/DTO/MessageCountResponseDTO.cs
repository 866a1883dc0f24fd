using Newtonsoft.Json;

namespace Lanmerio.Common.SupportChat.DTO;

/// <summary>
/// Number of chat messages the user has not read yet.
/// </summary>
public class MessageCountResponseDTO
{
    [JsonProperty("count")]
    public int Count { get; set; }
}
