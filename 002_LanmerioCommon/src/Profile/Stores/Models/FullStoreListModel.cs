/*
 * A store's summary row for list results, built from full store records by the repository's search
 * and filter methods.
 */
namespace Lanmerio.Common.Profile.Stores.Models;

public class FullStoreListModel
{
	public int Id { get; set; }

	public string Name { get; set; } = string.Empty;

	public string Address { get; set; } = string.Empty;

	public string Schedule { get; set; } = string.Empty;

	public double Latitude { get; set; }

	public double Longitude { get; set; }

	public double Distance { get; set; }
}
