/*
 * Holds the full record of one store as the store repository caches it: contacts, transport notes,
 * coordinates, offered services and region.
 */
namespace Lanmerio.Common.Profile.Stores.Models;

public class FullStoreModel
{
	public int Id { get; set; }

	public int ExternalId { get; set; }

	public string Name { get; set; } = string.Empty;

	public string Address { get; set; } = string.Empty;

	public StoreType StoreType { get; set; }

	public string Phone { get; set; } = string.Empty;

	public string Email { get; set; } = string.Empty;

	public string EmailPok { get; set; } = string.Empty;

	public string InternalEmail { get; set; } = string.Empty;

	public string StoreFormat { get; set; } = string.Empty;

	public string PublicTransport { get; set; } = string.Empty;

	public string PrivateTransport { get; set; } = string.Empty;

	public string Description { get; set; } = string.Empty;

	/// <summary>
	/// The repository treats a latitude or longitude of exactly 0 as an unknown position.
	/// </summary>
	public double Latitude { get; set; }

	public double Longitude { get; set; }

	/// <summary>
	/// Not fixed data: each geo search overwrites it on the store object with the distance in
	/// kilometres from the given position, or with double.MaxValue when the position is unknown.
	/// </summary>
	public double DistanceFromGeo { get; set; }

	public string Schedule { get; set; } = string.Empty;

	public List<FullStoreServiceModel> Services { get; set; } = new List<FullStoreServiceModel>();

	public RegionModel Region { get; set; } = new RegionModel();
}
