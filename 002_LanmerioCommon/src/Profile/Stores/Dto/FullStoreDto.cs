/*
 * Shape of one store as read by Newtonsoft.Json, including nested region, services and
 * opening-hours entries, which FullStoresMapper turns into FullStoreModel. Only id is mandatory
 * and must be non-null.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Stores.Dto;

public class FullStoreDto
{

	[JsonProperty("id", Required = Required.Always)]
	public int Id { get; set; }

	[JsonProperty("external_id")]
	public int ExternalId { get; set; }

	[JsonProperty("name")]
	public string Name { get; set; }

	[JsonProperty("address")]
	public string Address { get; set; }

	[JsonProperty("phone_number")]
	public string Phone { get; set; }

	[JsonProperty("fax_number")]
	public string Fax { get; set; }

	[JsonProperty("email")]
	public string Email { get; set; }

	[JsonProperty("email_pok")]
	public string EmailPok { get; set; }

	[JsonProperty("internal_email")]
	public string InternalEmail { get; set; }

	[JsonProperty("cashless_payment")]
	public bool CashlessPayment { get; set; }

	[JsonProperty("store_format")]
	public string StoreFormat { get; set; }

	[JsonProperty("public_transport")]
	public string PublicTransport { get; set; }

	[JsonProperty("private_transport")]
	public string PrivateTransport { get; set; }

	/// <summary>
	/// Required.Default with a nullable type lets this field be absent or null.
	/// </summary>
	[JsonProperty("parking_lots", Required = Required.Default)]
	public int? ParkingLots { get; set; }

	/// <summary>
	/// Coordinates are nullable here; the mapper replaces a missing value with 0.
	/// </summary>
	[JsonProperty("latitude")]
	public double? Latitude { get; set; }

	[JsonProperty("longitude")]
	public double? Longitude { get; set; }

	[JsonProperty("description")]
	public string Description { get; set; }

	[JsonProperty("distance_in_km", Required = Required.Default)]
	public double? DistanceInKm { get; set; }

	/// <summary>
	/// A null region is tolerated by the mapper, which substitutes id 0 and empty strings.
	/// </summary>
	[JsonProperty("region")]
	public FullRegionDto Region { get; set; }

	[JsonProperty("services")]
	public List<FullStoreServiceDto> Services { get; set; }

	/// <summary>
	/// Entries are keyed by Weekdays; the mapper reads only the first workdays, weekends and
	/// holidays entries.
	/// </summary>
	[JsonProperty("opening_hours")]
	public List<FullStoreScheduleDto> Schedules { get; set; }
}
