/*
 * Maps a month number to a short Russian month label for the picker. 1 gives the January label and
 * 12 the December one; any other number, such as 0 or 13, gives an empty string.
 */
namespace Lanmerio.Common.Profile.Extensions;

public static class CalendarExtensions
{
    /// <summary>
    /// short name month
    /// </summary>
    public static string GetMonthTitle(int month)
    {
        return month switch
        {
            1 => "Янв.",
            2 => "Фев.",
            3 => "Март",
            4 => "Апр.",
            5 => "Май",
            6 => "Июнь",
            7 => "Июль",
            8 => "Авг.",
            9 => "Сен.",
            10 => "Окт.",
            11 => "Ноя.",
            12 => "Дек.",
            _ => string.Empty
        };
    }
}
