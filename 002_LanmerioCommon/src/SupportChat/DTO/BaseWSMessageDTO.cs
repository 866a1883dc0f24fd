using Lanmerio.Common.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanmerio.Common.SupportChat.DTO;

/// <summary>
/// One frame of the chat socket: the event name, the channel and its data, which the socket
/// sends either as an object or as a JSON string.
/// </summary>
public class BaseWSMessageDTO
{
    [JsonProperty("event")]
    [JsonConverter(typeof(EnumMemberJsonConverter<WSMessageEventType>))]
    public WSMessageEventType Event { get; set; }

    [JsonProperty("channel")]
    public string Channel { get; set; }

    [JsonProperty("data")]
    public JToken Data { get; set; }

    public WSDataDTO GetData() => Data switch
    {
        JObject obj => obj.ToObject<WSDataDTO>(),
        JValue { Type: JTokenType.String } str => JsonConvert.DeserializeObject<WSDataDTO>((string)str),
        _ => null
    };
}
