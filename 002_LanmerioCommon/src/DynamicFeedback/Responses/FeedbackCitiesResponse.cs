/*
 * Models the JSON list of cities, each with its shops. FromJson reads it and the ToJson extension
 * writes it, both with CitiesConverter settings, so reading and writing handle dates and metadata
 * the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.DynamicFeedback.Responses;

public class FeedbackCitiesResponse
{
    [JsonProperty("cities")]
    public List<City> Cities { get; set; }

    public static FeedbackCitiesResponse FromJson(string json) => JsonConvert.DeserializeObject<FeedbackCitiesResponse>(json, CitiesConverter.Settings);
}

public class City
{
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("lkp_town")]
    public string LkpTown { get; set; }

    /// <summary>
    /// Shops are nested under their city, and each shop also carries its own city_id.
    /// </summary>
    [JsonProperty("shops")]
    public List<Shop> Shops { get; set; }
}

public class Shop
{
    [JsonProperty("id")]
    public long Id { get; set; }

    /// <summary>
    /// Read from a GUID string; text that is not a valid GUID makes deserialization throw.
    /// </summary>
    [JsonProperty("site_crm_id")]
    public Guid SiteCrmId { get; set; }

    [JsonProperty("city_id")]
    public long CityId { get; set; }

    [JsonProperty("site")]
    public string Site { get; set; }

    [JsonProperty("site_label")]
    public string SiteLabel { get; set; }

    [JsonProperty("site_alias")]
    public string SiteAlias { get; set; }
}

public static class Serialize
{
    public static string ToJson(this FeedbackCitiesResponse self) => JsonConvert.SerializeObject(self, CitiesConverter.Settings);
}

internal static class CitiesConverter
{
    /// <summary>
    /// Metadata keys are read as data and date-like strings are not parsed. DateTime values use ISO
    /// format with UTC assumed.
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
