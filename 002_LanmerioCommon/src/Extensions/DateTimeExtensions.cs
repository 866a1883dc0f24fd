/*
 * Date helpers: fixed-format strings, several built with a ru-RU culture whose month names are
 * capitalized, plus year and month arithmetic, a Unix timestamp and a today/tomorrow label. Each
 * Russian formatter builds a fresh CultureInfo on every call and edits its month names before
 * formatting.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Lanmerio.Common.Extensions;

public static class DateTimeExtensions
{
    public static DateTime YearsAgo(this DateTime dateTime, int years)
    {
        return dateTime.AddYears(-years);
    }

    public static string ToShortDate(this DateTime dateTime)
    {
        return dateTime.ToString("dd.MM.yyyy");
    }

    public static string ToLongDate(this DateTime dateTime)
    {
        return dateTime.ToString("dd.MM.yyyy HH:mm:ss.ffff");
    }

    /// <summary>
    /// Adds a fixed three hours and leaves Kind unchanged, so the result only fits a UTC input.
    /// </summary>
    public static DateTime UTCToMoscow(this DateTime dateTime)
    {
        return dateTime.AddHours(3);
    }

    public static string ToLongDateWithFullMonth(this DateTime dateTime)
    {
        // .NET uses the genitive names when MMMM follows a day number, so capitalizing them
        // changes the month in "d MMMM" output.
        var culture = new CultureInfo("ru-RU");
        culture.DateTimeFormat.MonthGenitiveNames = culture.DateTimeFormat.MonthGenitiveNames
            .Select(x => x.FirstCharToUpper()).ToArray();
        return dateTime.ToString("d MMMM yyyy", culture);
    }

    public static string ToDayAndMonth(this DateTime dateTime)
    {
        var culture = new CultureInfo("ru-RU");
        culture.DateTimeFormat.MonthGenitiveNames = culture.DateTimeFormat.MonthGenitiveNames
            .Select(x => x.FirstCharToUpper()).ToArray();
        return dateTime.ToString("d MMMM", culture);
    }

    public static string ToTransactionDateTime(this DateTime dateTime)
    {
        var culture = new CultureInfo("ru-RU");
        culture.DateTimeFormat.MonthGenitiveNames = culture.DateTimeFormat.MonthGenitiveNames
            .Select(x => x.FirstCharToUpper()).ToArray();
        // hh is a 12-hour clock with no AM/PM marker.
        return dateTime.ToString("d MMMM yyyy — hh:mm", culture);
    }

    public static string ToProcessingFormat(this DateTime dateTime)
    {
        // T and Z are copied literally, and H is an unpadded 24-hour hour; the value is not
        // converted to UTC.
        return dateTime.ToString("yyyy-MM-ddTH:mm:ss.fffZ");
    }

    public static int ToTimestamp(this DateTime dateTime)
    {
        // Treats the argument as UTC without converting it; the int cast overflows after 2038.
        return (int)(dateTime.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
    }

    public static string ToMonthAndYear(this DateTime dateTime)
    {
        var culture = new CultureInfo("ru-RU");
        // With no day in the pattern, MMMM uses the nominative MonthNames, so those are
        // capitalized here instead of the genitive ones.
        culture.DateTimeFormat.MonthNames = culture.DateTimeFormat.MonthNames
            .Select(x => x.FirstCharToUpper()).ToArray();
        return dateTime.ToString("MMMM, yyyy", culture);
    }

    public static string ToTimeDayMonthFormat(this DateTime dateTime)
    {
        var culture = new CultureInfo("ru-RU");
        return dateTime.ToString("HH:mm, d MMMM", culture);
    }
        
        
    public static bool IsDateIntersected(this DateTime date, DateTime start, DateTime end)
    {
        // Both bounds are inclusive.
        return start <= date && date <= end;
    }

    public static decimal GetYearsFromDate(this DateTime dateEnd, DateTime dateStart)
    {
        // Whole months between the dates, minus one if the end day is before the start day; e.g.
        // the 15th to the 10th, three years later, gives 36-1=35 months, and 35/12 ≈ 2.92 years.
        var diffMonth = (dateEnd.Year - dateStart.Year) * 12 + (dateEnd.Month - dateStart.Month);

        if (dateEnd.Day < dateStart.Day)
        {
            diffMonth -= 1;
        }
        return diffMonth / 12M;
    }
        
    public static int GetDifferenceMonths(this DateTime from, DateTime to)
    {
        // Ignores days: the 31st of one month to the 1st of the next counts as 1 month.
        return (to.Year - from.Year) * 12 + to.Month - from.Month;
    }

    public static string GetTodayTomorrowOrDate(this DateTimeOffset dateTime)
    {
        var result = string.Empty;
        // Only DayOfYear is compared, not the year; dates earlier than today return an empty
        // string.
        if(dateTime.DayOfYear == DateTimeOffset.Now.DayOfYear)
        {
            result = "сегодня";
        }
        else if((dateTime.DayOfYear - DateTimeOffset.Now.DayOfYear) == 1)
        {
            result = "завтра";
        }
        else if((dateTime.DayOfYear - DateTimeOffset.Now.DayOfYear) >= 2)
        {
            result = dateTime.ToString("dd.MM");
        }
        return result;
    }
}
