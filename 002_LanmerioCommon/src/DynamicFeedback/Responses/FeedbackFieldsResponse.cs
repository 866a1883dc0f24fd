/*
 * Holds the list of feedback form fields plus a service quality hint, read by FromJson. Each
 * FeedbackFieldDto in Fields is the input that ToFieldViewModel expects.
 */
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.DynamicFeedback.Responses;

public class FeedbackFieldsResponse
{
    [JsonProperty("fields")]
    public List<FeedbackFieldDto> Fields { get; set; }
    
    [JsonProperty("service_quality_hint")]
    public string ServiceQualityHint { get; set; }

    public static FeedbackFieldsResponse FromJson(string json) => JsonConvert.DeserializeObject<FeedbackFieldsResponse>(json, FieldsConverter.Settings);
}

internal static class FieldsConverter
{
    /// <summary>
    /// With DateParseHandling None, date-like values inside fields stay strings and are not read as
    /// DateTime.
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
