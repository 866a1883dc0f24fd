namespace Lanmerio.Common.Profile.Enums;

/// <summary>
/// colume для элемента в контроле выбора даты
/// </summary>
public enum DateSelectorItemDatePart
{
    /// <summary>
    /// Год
    /// </summary>
    Year,

    /// <summary>
    /// Месяц
    /// </summary>
    Month,

    /// <summary>
    /// День
    /// </summary>
    Day,
}
