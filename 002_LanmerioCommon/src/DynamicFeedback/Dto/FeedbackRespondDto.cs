/*
 * Holds the contact details and the topic, category, city and site ids for a feedback submission.
 * The ToJson extension turns it into JSON with the settings below.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.DynamicFeedback.Dto;

public class FeedbackRespondDto
{
    /// <summary>
    /// The JSON names mix casing styles, so each must match the attribute exactly.
    /// </summary>
    [JsonProperty("MobilePhone")]
    public string MobilePhone { get; set; }
    
    [JsonProperty("GivenName")]
    public string GivenName { get; set; }
    
    [JsonProperty("siteCRMId")]
    public Guid SiteCrmId { get; set; }

    [JsonProperty("topic_id")]
    public long TopicId { get; set; }

    [JsonProperty("category_id")]
    public long CategoryId { get; set; }

    [JsonProperty("city_id")]
    public long CityId { get; set; }

    [JsonProperty("site_id")]
    public long SiteId { get; set; }
}

/// <summary>
/// A class named Serialize also exists in the Responses namespace; the two namespaces keep them
/// separate.
/// </summary>
public static class Serialize
{
    public static string ToJson(this FeedbackRespondDto self) => JsonConvert.SerializeObject(self, RespondDtoConverter.Settings);
}

internal static class RespondDtoConverter
{
    /// <summary>
    /// Metadata keys are treated as data, and DateTime values use ISO format with UTC assumed.
    /// </summary>
    public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
    {
        MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
        DateParseHandling = DateParseHandling.None,
        Converters =
        {
            new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
        },
    };
}
