namespace Lanmerio.Common.Profile.DateOfBirthSelection;

/// <summary>
/// Данные для ошибок инициализации контрола выбора даты день/месяц/год
/// </summary>
public enum DateOfBirthSelectorInitializationErrorType
{
    /// <summary>
    /// Без ошибок
    /// </summary>
    None,

    /// <summary>
    /// Неверные настройки контрола
    /// </summary>
    WrongSettings,

    /// <summary>
    /// Неверная начальная дата
    /// </summary>
    WrongInitialDate,
}
