/*
 * Service offered by a store; id must be present and non-null when deserializing.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Stores.Dto;
public class FullStoreServiceDto
{
	[JsonProperty("id", Required = Required.Always)]
	public int Id { get; set; }
	[JsonProperty("name")]
	public string Name { get; set; }
	[JsonProperty("icon")]
	public string Icon { get; set; }
}
