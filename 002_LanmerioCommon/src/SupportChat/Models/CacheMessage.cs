using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.SupportChat.Models;

/// <summary>
/// A chat message as the chat history keeps it: who wrote it, its content and, for outgoing
/// messages, its delivery state.
/// </summary>
public class CacheMessage
{
    [JsonProperty("id")]
    public string Id { get; set; } = Guid.NewGuid().ToString();

    [JsonProperty("type")]
    [JsonConverter(typeof(StringEnumConverter))]
    public CacheMessageType Type { get; set; }

    [JsonProperty("message_type")]
    [JsonConverter(typeof(StringEnumConverter))]
    public MessageType MessageType { get; set; }

    [JsonProperty("status")]
    [JsonConverter(typeof(StringEnumConverter))]
    public MessageStatusType Status { get; set; }

    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("attachment_url")]
    public string AttachmentUrl { get; set; }

    [JsonProperty("send_time")]
    public DateTime SendTime { get; set; }

    [JsonProperty("operator_name")]
    public string OperatorName { get; set; }

    [JsonProperty("operator_image_url")]
    public string OperatorImageUrl { get; set; }
}
