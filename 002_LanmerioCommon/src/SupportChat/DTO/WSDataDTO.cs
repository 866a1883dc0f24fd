using System;
using System.Collections.Generic;
using Lanmerio.Common.Common;
using Newtonsoft.Json;

namespace Lanmerio.Common.SupportChat.DTO;

/// <summary>
/// Payload of a chat socket event: a message (text, file, image, location), the operator's quick
/// reply buttons or the operator's info.
/// </summary>
public class WSDataDTO
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("type")]
    [JsonConverter(typeof(EnumMemberJsonConverter<WSDataContentType>))]
    public WSDataContentType Type { get; set; }

    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("url")]
    public string Url { get; set; }

    [JsonProperty("buttons")]
    public List<string> Buttons { get; set; }

    [JsonProperty("operator_name")]
    public string OperatorName { get; set; }

    [JsonProperty("operator_image_url")]
    public string OperatorImageUrl { get; set; }

    [JsonProperty("cmd_id")]
    public string CmdId { get; set; }

    [JsonProperty("time")]
    public DateTime? Time { get; set; }
}
