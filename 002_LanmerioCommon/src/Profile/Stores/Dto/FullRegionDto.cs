/*
 * Region record read with Newtonsoft.Json; a missing or null id fails deserialization, while other
 * fields may be absent and stay null.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Stores.Dto;

public class FullRegionDto
{
	[JsonProperty("id", Required = Required.Always)]
	public int Id { get; set; }
	[JsonProperty("city_id", Required = Required.Default)]
	public long? CityId { get; set; }
	[JsonProperty("name")]
	public string Name { get; set; }
	[JsonProperty("external_id")]
	public long? ExternalId { get; set; }
	[JsonProperty("fias_id")]
	public string FiasId { get; set; }
}
