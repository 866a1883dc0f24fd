/*
 * Converts store and region DTOs into app models and flattens store models into list items. Store
 * conversion also builds a multi-line opening-hours text. MakeSchedule picks the workdays,
 * weekends and holidays entries, GetWorksAndWeeks and GetHolidays choose the wording, and
 * MakeShedule formats one labelled time range. The store overloads return materialized lists,
 * while the region and service overloads return lazy sequences that rebuild their items on every
 * enumeration.
 */
using System.Text;
using Lanmerio.Common.Profile.Stores.Dto;
using Lanmerio.Common.Profile.Stores.Models;

namespace Lanmerio.Common.Profile.Stores.Infrastructure;

public static class FullStoresMapper
{
	/// <summary>
	/// Not an extension method, so it is called as FullStoresMapper.ToModel(stores);
	/// DistanceFromGeo becomes Distance.
	/// </summary>
	public static List<FullStoreListModel> ToModel(IEnumerable<FullStoreModel> stores)
	{
		return stores.Select(c => new FullStoreListModel
		{
			Id = c.Id,
			Address = c.Address,
			Latitude = c.Latitude,
			Longitude = c.Longitude,
			Name = c.Name,
			Schedule = c.Schedule,
			Distance = c.DistanceFromGeo,
		}).ToList();
	}

	/// <summary>
	/// Any StoreFormat other than the exact supermarket string, including null, maps to
	/// Gipermarket. A null Region gives a RegionModel with id 0 and empty name and FIAS text.
	/// </summary>
	public static List<FullStoreModel> ToModel(this IEnumerable<FullStoreDto> stores)
	{
		return stores.Select(store => new FullStoreModel
		{
			Id = store.Id,
			ExternalId = store.ExternalId,
			Address = store.Address,
			Description = store.Description,
			Email = store.Email,
			EmailPok = store.EmailPok,
			InternalEmail = store.InternalEmail,
			Latitude = store.Latitude ?? default,
			Longitude = store.Longitude ?? default,
			Name = store.Name,
			Phone = store.Phone,
			PrivateTransport = store.PrivateTransport,
			PublicTransport = store.PublicTransport,
			Schedule = MakeSchedule(store.Schedules),
			StoreFormat = store.StoreFormat,
			StoreType = store.StoreFormat == "Супермаркет" ? StoreType.Supermarket : StoreType.Gipermarket,
			Region = new RegionModel
			{
				Id = store.Region?.Id ?? 0,
				Name = store.Region?.Name ?? string.Empty,
				RegionFias = store.Region?.FiasId ?? string.Empty,
			},
			Services = store.Services.Select(c => new FullStoreServiceModel
			{
				Icon = c.Icon,
				Id = c.Id,
				Name = c.Name,
			}).ToList(),
		}).ToList();
	}
	/// <summary>
	/// Same mapping for one store, except RegionFias is not set, so it keeps RegionModel's own
	/// default.
	/// </summary>
	public static FullStoreModel ToModel(this FullStoreDto store)
	{
		return new FullStoreModel
		{
			Address = store.Address,
			Description = store.Description,
			Email = store.Email,
			EmailPok = store.EmailPok,
			Id = store.Id,
			ExternalId = store.ExternalId,
			InternalEmail = store.InternalEmail,
			Latitude = store.Latitude ?? default,
			Longitude = store.Longitude ?? default,
			Name = store.Name,
			Phone = store.Phone,
			PrivateTransport = store.PrivateTransport,
			StoreType = store.StoreFormat == "Супермаркет" ? StoreType.Supermarket : StoreType.Gipermarket,
			PublicTransport = store.PublicTransport,
			Schedule = MakeSchedule(store.Schedules),
			StoreFormat = store.StoreFormat,
			Region = new RegionModel
			{
				Id = store.Region?.Id ?? 0,
				Name = store.Region?.Name ?? string.Empty,
			},
			Services = store.Services.Select(c => new FullStoreServiceModel
			{
				Icon = c.Icon,
				Id = c.Id,
				Name = c.Name,
			}).ToList(),
		};
	}

	/// <summary>
	/// Deferred: each enumeration runs the Select again and creates new RegionModel instances.
	/// </summary>
	public static IEnumerable<RegionModel> ToModel(this List<FullRegionDto> regions)
	{
		return regions.Select(c => new RegionModel
		{
			Id = c.Id,
			Name = c.Name,
			RegionFias = c.FiasId,
		});
	}
	public static RegionModel ToModel(this FullRegionDto region)
	{
		return new RegionModel
		{
			Id = region.Id,
			Name = region.Name,
			RegionFias = region.FiasId,
		};
	}

	/// <summary>
	/// Only the first entry per key is used; later duplicates and other keys are ignored. The
	/// holidays line is preceded by a line break even when the first part is empty, so a store with
	/// only holidays gets text starting with a newline.
	/// </summary>
	private static string MakeSchedule(List<FullStoreScheduleDto> schedules)
	{
		var workdays = schedules.FirstOrDefault(c => c.Weekdays == "workdays");
		var weekends = schedules.FirstOrDefault(c => c.Weekdays == "weekends");
		var holidays = schedules.FirstOrDefault(c => c.Weekdays == "holidays");

		var schedule = new StringBuilder();
		var scheduleWorkdaysAndWeekends = GetWorksAndWeeks(workdays, weekends);
		if (!string.IsNullOrEmpty(scheduleWorkdaysAndWeekends))
		{
			schedule.Append(scheduleWorkdaysAndWeekends);
		}

		var scheduleHolidays = GetHolidays(holidays);
		if (!string.IsNullOrEmpty(scheduleHolidays))
		{
			schedule.AppendLine();
			schedule.Append(scheduleHolidays);
		}

		return schedule.ToString();
	}

	private static string GetHolidays(FullStoreScheduleDto holidays)
	{
		if (holidays != null)
		{
			if (holidays.IsAroundTheClock)
			{
				return "Праздники: круглосуточно";
			}

			// A failed parse leaves the value at zero, which prints as 00:00.
			TimeSpan.TryParse(holidays.OpenTime, out var openHol);
			TimeSpan.TryParse(holidays.CloseTime, out var closeHol);

			return MakeShedule(openHol, closeHol, ScheduleType.Holidays);
		}

		return string.Empty;
	}

	private static string GetWorksAndWeeks(FullStoreScheduleDto workdays, FullStoreScheduleDto weekends)
	{
		// Both entries are required; if either is missing, no workday or weekend text is produced,
		// even when the other entry is present.
		if (workdays != null && weekends != null)
		{
			if (workdays.IsAroundTheClock && weekends.IsAroundTheClock)
			{
				return "Круглосуточно";
			}

			TimeSpan.TryParse(workdays.OpenTime, out var openWork);
			TimeSpan.TryParse(workdays.CloseTime, out var closeWork);

			TimeSpan.TryParse(weekends.OpenTime, out var openWeek);
			TimeSpan.TryParse(weekends.CloseTime, out var closeWeek);

			// This check runs before the single around-the-clock checks, so equal parsed times
			// give the daily line. Example: 09:00–21:00 on both days gives Ежедневно: 09:00—21:00.
			// With 09:00–21:00 and 10:00–20:00 the code falls through to two lines, Пн—Пт:
			// 09:00—21:00 and Сб—Вс: 10:00—20:00.
			if (openWork == openWeek && closeWork == closeWeek)
			{
				return $"Ежедневно: {openWork:hh\\:mm}—{closeWork:hh\\:mm}";
			}

			if (workdays.IsAroundTheClock)
			{
				return $"Пн—Пт: круглосуточно\n{MakeShedule(openWeek, closeWeek, ScheduleType.Weekend)}";
			}

			if (weekends.IsAroundTheClock)
			{
				return $"{MakeShedule(openWork, closeWork, ScheduleType.Workdays)}\nСб—Вс: круглосуточно";
			}

			var result = new StringBuilder();
			result.Append(MakeShedule(openWork, closeWork, ScheduleType.Workdays));
			result.Append("\n");
			result.Append(MakeShedule(openWeek, closeWeek, ScheduleType.Weekend));

			return result.ToString();
		}

		return string.Empty;
	}

	/// <summary>
	/// The prefix comes from the type; an unlisted type leaves no prefix, so the text starts with
	/// ': '. The hh\:mm format prints the hours and minutes components of each TimeSpan.
	/// </summary>
	private static string MakeShedule(TimeSpan opening, TimeSpan closing, ScheduleType type)
	{
		var result = new StringBuilder();
		switch (type)
		{
			case ScheduleType.Workdays:
				result.Append("Пн—Пт");
				break;
			case ScheduleType.Weekend:
				result.Append("Сб—Вс");
				break;
			case ScheduleType.Holidays:
				result.Append("Праздники");
				break;
		}

		result.Append(": ");
		result.Append($"{opening:hh\\:mm}—{closing:hh\\:mm}");

		return result.ToString();
	}

	/// <summary>
	/// Deferred like the region overload, so items are rebuilt on every enumeration.
	/// </summary>
	public static IEnumerable<FullStoreServiceModel>
		ToModel(this IEnumerable<FullStoreServiceDto> services)
	{
		return services.Select(c => new FullStoreServiceModel
		{
			Id = c.Id,
			Name = c.Name,
			Icon = c.Icon,
		});
	}
}
