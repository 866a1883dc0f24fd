/*
 * Identifies a store's region and whether it takes part in loyalty.
 */
namespace Lanmerio.Common.Profile.Stores.Models;

public class RegionModel
{
	public int Id { get; set; }

	public string Name { get; set; } = null!;

	public bool IsInLoyalty { get; set; }

	public string RegionFias { get; set; } = null!;
}
