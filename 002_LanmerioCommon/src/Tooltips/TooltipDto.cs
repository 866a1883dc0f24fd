/*
 * Mutable tooltip shape for Newtonsoft.Json. Each property is bound to a snake_case key, and the
 * three enum fields are read through EnumMemberJsonConverter instead of the default enum handling.
 */
using Lanmerio.Common.Common;
using Newtonsoft.Json;

namespace Lanmerio.Common.Tooltips;

public class TooltipDto
{
    [JsonProperty("priority")] public int Priority { get; set; }

    [JsonProperty("show_count")] public int ShowCount { get; set; }

    [JsonProperty("target")] [JsonConverter(typeof(EnumMemberJsonConverter<TooltipTargetType>))] public TooltipTargetType Target { get; set; }

    /// <summary>
    /// Starts as an empty string, so a payload that lacks this key leaves it non-null; Description
    /// works the same way.
    /// </summary>
    [JsonProperty("title")] public string Title { get; set; } = "";

    [JsonProperty("title_icon")]
    [JsonConverter(typeof(EnumMemberJsonConverter<TooltipTitleIconType>))]
    public TooltipTitleIconType TitleIcon { get; set; }

    [JsonProperty("description")] public string Description { get; set; } = "";

    [JsonProperty("audience")]
    [JsonConverter(typeof(EnumMemberJsonConverter<AudienceType>))]
    public AudienceType Audience { get; set; }
}
