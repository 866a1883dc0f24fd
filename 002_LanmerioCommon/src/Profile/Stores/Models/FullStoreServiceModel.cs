/*
 * Describes one service a store offers; equality and hashing use only Id, so instances with the
 * same Id but a different name or icon count as equal.
 */
namespace Lanmerio.Common.Profile.Stores.Models;

public class FullStoreServiceModel
{
	public int Id { get; set; }

	public string Name { get; set; } = string.Empty;

	public string Icon { get; set; } = string.Empty;

	public override bool Equals(object? obj)
	{
		if (!(obj is FullStoreServiceModel fullStoreServiceModel))
		{
			return false;
		}
		if (this == fullStoreServiceModel)
		{
			return true;
		}
		return Id.Equals(fullStoreServiceModel.Id);
	}

	public override int GetHashCode()
	{
		return Id.GetHashCode();
	}
}
