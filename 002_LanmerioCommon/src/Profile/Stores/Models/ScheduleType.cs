/*
 * Schedule kinds: workdays, weekend and holidays, valued 0 to 2.
 */
namespace Lanmerio.Common.Profile.Stores.Models;

public enum ScheduleType
{
    Workdays,
    Weekend,
    Holidays,
}
