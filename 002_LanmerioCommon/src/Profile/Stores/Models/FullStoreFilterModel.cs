/*
 * Holds the region, store type and service choices used to filter the store list, and tracks
 * whether a set of choices has been applied from another filter.
 */
namespace Lanmerio.Common.Profile.Stores.Models;

public class FullStoreFilterModel
{
	public int? RegionId { get; set; }

	public IList<int> ServiceIds { get; set; } = new List<int>();

	public StoreType? StoreType { get; set; }

	public string RegionName { get; set; } = string.Empty;

	public bool IsSaved { get; private set; }

	public bool IsDefault => IsDefaultValues();

	public void Apply(FullStoreFilterModel source)
	{
		RegionId = source.RegionId;
		// Copies the list, so later edits to the source's services do not change this filter.
		ServiceIds = new List<int>(source.ServiceIds);
		StoreType = source.StoreType;
		RegionName = source.RegionName;
		IsSaved = true;
	}

	public void Clear()
	{
		RegionId = null;
		ServiceIds = new List<int>();
		StoreType = null;
		RegionName = string.Empty;
		IsSaved = false;
	}

	public bool ServicesEquals(FullStoreFilterModel other)
	{
		return new HashSet<int>(ServiceIds).SetEquals(other.ServiceIds);
	}

	private bool IsDefaultValues()
	{
		// Region is not checked here, so a filter with only a region set still counts as default.
		if (ServiceIds.Count == 0)
		{
			return !StoreType.HasValue;
		}
		return false;
	}
}
