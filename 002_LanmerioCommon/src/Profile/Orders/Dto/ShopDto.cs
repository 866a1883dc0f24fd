/*
 * Describes the shop linked to an order: name, address string, pickup description and photo URLs,
 * plus a collect_order flag. Every member is nullable, so any missing key reads as null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders.Dto;

public class ShopDto
{
    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("address_string")]
    public string? Address { get; set; }

    [JsonProperty("pickup_description")]
    public string? PickupDescription { get; set; }
    
    [JsonProperty("pickup_photo_urls")]
    public List<string>? PickupPhotoUrls { get; set; }

    [JsonProperty("collect_order")]
    public bool? CollectOrder { get; set; }
}
