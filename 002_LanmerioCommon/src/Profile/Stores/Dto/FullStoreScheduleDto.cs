/*
 * One opening-hours entry; the mapper matches Weekdays against workdays, weekends or holidays and
 * parses the time strings with TimeSpan.TryParse.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Stores.Dto;

public class FullStoreScheduleDto
{
	[JsonProperty("weekdays")]
	public string Weekdays { get; set; }

	[JsonProperty("open_time")]
	public string OpenTime { get; set; }

	[JsonProperty("close_time")]
	public string CloseTime { get; set; }

	[JsonProperty("is_around_the_clock")]
	public bool IsAroundTheClock { get; set; }
}
