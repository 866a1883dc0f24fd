/*
 * Describes a store's opening and closing times for one schedule type, or round-the-clock opening.
 */
namespace Lanmerio.Common.Profile.Stores.Models;

public class StoreScheduleModel
{
	public ScheduleType ScheduleType { get; set; }

	public TimeSpan OpenTime { get; set; }

	public TimeSpan CloseTime { get; set; }

	public bool IsAroundTheClock { get; set; }
}
