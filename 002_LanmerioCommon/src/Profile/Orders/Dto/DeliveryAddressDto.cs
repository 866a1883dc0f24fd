/*
 * Carries a delivery address as JSON, both as one display string and split into parts from country
 * and region down to flat, floor, porch and intercom. Region, area and city are each paired with a
 * guid kept as a string. All text parts are plain strings, so absent keys leave them null.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders.Dto;

public class DeliveryAddressDto
{
    [JsonProperty("address_string")]
    public string Address { get; set; }
    
    [JsonProperty("country_code")]
    public string CountryCode { get; set; }
    
    [JsonProperty("post_index")]
    public string PostIndex { get; set; }
    
    [JsonProperty("region")]
    public string Region { get; set; }
    
    [JsonProperty("region_guid")]
    public string RegionGuid { get; set; }
    
    [JsonProperty("area")]
    public string Area { get; set; }
    
    [JsonProperty("area_guid")]
    public string AreaGuid { get; set; }
    
    [JsonProperty("city")]
    public string City { get; set; }
    
    [JsonProperty("city_guid")]
    public string CityGuid { get; set; }
    
    [JsonProperty("street")]
    public string Street { get; set; }
    
    [JsonProperty("house")]
    public string House { get; set; }
    
    [JsonProperty("block")]
    public string Block { get; set; }
    
    [JsonProperty("flat")]
    public string Flat { get; set; }
    
    [JsonProperty("floor")]
    public string Floor { get; set; }
    
    [JsonProperty("porch")]
    public string Porch { get; set; }
    
    [JsonProperty("intercom")]
    public string Intercom { get; set; }
    
    [JsonProperty("comment")]
    public string Comment { get; set; }

    /// <summary>
    /// The coordinates are nullable and not required, so an address without geo_lat or geo_lon
    /// deserializes with null here instead of 0.
    /// </summary>
    [JsonProperty("geo_lat", Required = Required.Default)]
    public double? GeoLat { get; set; }

    [JsonProperty("geo_lon", Required = Required.Default)]
    public double? GeoLon { get; set; }
}
