/*
 * Describes one uploaded file returned as JSON, with its id, name, url, size and extension, read
 * by FromJson with its own settings class.
 */
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Lanmerio.Common.DynamicFeedback.Responses;

public class FeedbackUploadFilesResponse
{
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("url")]
    public string Url { get; set; }

    /// <summary>
    /// Size is a long, so sizes beyond the int range still parse.
    /// </summary>
    [JsonProperty("size")]
    public long Size { get; set; }

    [JsonProperty("extension")]
    public string Extension { get; set; }
    
    public static FeedbackUploadFilesResponse FromJson(string json) => JsonConvert.DeserializeObject<FeedbackUploadFilesResponse>(json, UploadFulesConverter.Settings);
}

internal static class UploadFulesConverter
{
    /// <summary>
    /// Same handling as the other feedback settings: metadata keys are kept as data and dates are
    /// not parsed on read.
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
