/*
 * Describes a user's delivery address as it is exchanged in JSON, with each property bound to a
 * snake_case key. Every field is optional except RegionGuid.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class UserAddress
    {
        [JsonProperty("address_string")] public string? AddressString { get; set; }

        [JsonProperty("country_code")] public string? CountryCode { get; set; }

        [JsonProperty("post_index")] public string? PostIndex { get; set; }

        [JsonProperty("region")] public string? Region { get; set; }

        [JsonProperty("area")] public string? Area { get; set; }

        [JsonProperty("area_guid")] public string? AreaGuid { get; set; }

        [JsonProperty("city")] public string? City { get; set; }

        /// <summary>
        /// CityGuid is typed as Guid, while AreaGuid and RegionGuid are kept as plain strings.
        /// </summary>
        [JsonProperty("city_guid")] public Guid? CityGuid { get; set; }

        [JsonProperty("street")] public string? Street { get; set; }

        [JsonProperty("house")] public string? House { get; set; }

        [JsonProperty("block")] public string? Block { get; set; }

        [JsonProperty("flat")] public string? Flat { get; set; }

        [JsonProperty("floor")] public string? Floor { get; set; }

        [JsonProperty("porch")] public string? Porch { get; set; }

        [JsonProperty("intercom")] public string? Intercom { get; set; }

        [JsonProperty("comment")] public string? Comment { get; set; }

        /// <summary>
        /// The coordinates are carried as text and are not parsed into numbers here.
        /// </summary>
        [JsonProperty("geo_lat")] public string? GeoLat { get; set; }

        [JsonProperty("geo_lon")] public string? GeoLon { get; set; }

        [JsonProperty("default")] public bool? IsDefault { get; set; }

        [JsonProperty("settlement_with_type")] public string? SettlementWithType { get; set; }

        /// <summary>
        /// This is the only non-nullable field. It is initialized at construction, so a new address
        /// starts with a non-null value here.
        /// </summary>
        [JsonProperty("region_guid")] public string RegionGuid { get; set; } = "";
    }
}
