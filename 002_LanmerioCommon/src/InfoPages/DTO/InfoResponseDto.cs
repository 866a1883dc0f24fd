/*
 * JSON shape of an info page response, carrying the content kind, position, links, title, body,
 * slug, audience and any non-field errors. Enums travel as strings: kind and position go through
 * StringEnumConverter, and audience goes through EnumMemberJsonConverter.
 */
using System.Collections.Generic;
using Lanmerio.Common.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.InfoPages.DTO;

public class InfoResponseDto
{
    public InfoResponseDto(InfoContentType infoContentType, string url, string title, string content, string bannerUrl,
        string iconUrl, string slug)
    {
        ContentType = infoContentType;
        Url = url;
        Title = title;
        Content = content;
        BannerUrl = bannerUrl;
        IconUrl = iconUrl;
        Slug = slug;
    }

    [JsonProperty("kind")]
    [JsonConverter(typeof(StringEnumConverter))]
    public InfoContentType ContentType { get; set; }
    
    /// <summary>
    /// The constructor does not set this; only deserialization or the setter assigns it, and until
    /// then it holds the enum's default value.
    /// </summary>
    [JsonProperty("position")]
    [JsonConverter(typeof(StringEnumConverter))]
    public InfoPagePosition Position { get; set; }

    [JsonProperty("url")]
    public string? Url { get; set; }
    
    /// <summary>
    /// The JSON key "name" fills Title and "description" fills Content, so these keys differ from
    /// the property names.
    /// </summary>
    [JsonProperty("name")]
    public string? Title { get; set; }
    
    [JsonProperty("description")]
    public string? Content { get; set; }

    [JsonProperty("bannerUrl")]
    public string? BannerUrl { get; set; }

    [JsonProperty("iconUrl")]
    public string? IconUrl { get; set; }

    [JsonProperty("slug")]
    public string? Slug { get; set; }

    /// <summary>
    /// The errors that are not tied to a field arrive under non_field_errors; this stays null when
    /// the key is absent.
    /// </summary>
    [JsonProperty("non_field_errors")]
    public List<InfoResponseError>? Errors { get; set; }
    
    [JsonProperty("audience")]
    [JsonConverter(typeof(EnumMemberJsonConverter<AudienceType>))]
    public AudienceType Audience { get; set; }
}
