namespace Lanmerio.Common.Navigation;

/// <summary>
/// Pending navigation kept across app minimize and sign-in.
/// </summary>
public interface INavigationContext
{
    /// <summary>
    /// Навигировать в раздел Scan при следующей навигации в табы
    /// </summary>
    public bool ShouldNavigateToSScan { get; set; }

    /// <summary>
    /// Экран, на который был совершен переход до того, как приложение было свернуто
    /// </summary>
    public Type DelayedNavigationType { get; set; }

    /// <summary>
    /// Параметр навигации для неудачного перехода до того, как приложение было свернуто
    /// </summary>
    public object DelayedNavigationParameter { get; set; }

    /// <summary>
    /// Экран, на который был совершен переход до авторизации
    /// </summary>
    public Type AfterAuthNavigationType { get; set; }

    /// <summary>
    /// Параметр навигации для неудачного перехода до авторизации
    /// </summary>
    public object AfterAuthNavigationParameter { get; set; }

    /// <summary>
    /// Флаг, отвечающий за показ экранов при запуске после обновления для основного аккаунта
    /// </summary>
    public bool IsStartForExtraOnboardingsShowed { get; set; }

    /// <summary>
    /// Clears the pending navigation state.
    /// </summary>
    public void Reset();
}
