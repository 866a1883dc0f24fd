using Lanmerio.Common.Common;

namespace Lanmerio.Common.Managers.Dialogs;

/// <summary>
/// Описывает сервис работы с диалоговыми окнами листа ожидания в приложении.
/// </summary>
public interface IWaitListDialogService
{
    /// <summary>
    /// Отображение диалогового окна отписки от листа ожидания.
    /// </summary>
    Task<AgreeState> ShowUnsubscribeDialogAsync();

    /// <summary>
    /// Отображение диалогового окна настройки фильтра листа ожидания.
    /// </summary>
    Task<bool> ShowWaitListFilterDialogAsync();
}
