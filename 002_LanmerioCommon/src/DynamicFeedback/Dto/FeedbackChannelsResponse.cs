/*
 * Maps the JSON list of preferred communication methods, which FromJson reads with the shared
 * settings below.
 */
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.DynamicFeedback.Dto;

public class FeedbackChannelsResponse
{
    [JsonProperty("preferred_communication_methods")]
    public List<PreferredCommunicationMethod> CommunicationMethods { get; set; }

    public static FeedbackChannelsResponse FromJson(string json) => JsonConvert.DeserializeObject<FeedbackChannelsResponse>(json, ChannelsConverter.Settings);
}

public class PreferredCommunicationMethod
{
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("code")]
    public long Code { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
}

internal static class ChannelsConverter
{
    /// <summary>
    /// Metadata keys such as $type or $id are read as plain data. Date-like strings stay strings
    /// when read, and DateTime values use ISO format, with UTC assumed when no offset is given.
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
