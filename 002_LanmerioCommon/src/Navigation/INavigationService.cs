namespace Lanmerio.Common.Navigation;

/// <summary>
/// Screens are chosen by ViewModel type.
/// </summary>
public interface INavigationService
{
    /// <summary>
    /// Навигация
    /// </summary>
    /// <param name="viewModelType">Тип ViewModel целевого представления</param>
    /// <param name="parameter">Параметры навигации</param>
    /// <param name="afterNavigation">Действие, которое будет запущено сразу после навигации. Может не запуститься, если не закроется main page.</param>
    void NavigateTo(Type viewModelType, object parameter = null, Action afterNavigation = null);

    /// <summary>
    /// Переход в форму для написания отзыва
    /// </summary>
    void WriteFeedback();

    /// <summary>
    /// Starts a call to the support line.
    /// </summary>
    void CallToLanmerioSupport();

    /// <summary>
    /// number is the phone number to call.
    /// </summary>
    void CallTo(string number);

    /// <summary>
    /// Runs the navigation stored in DelayedNavigationType.
    /// </summary>
    void ReadyForDelayedNavigation();

    /// <summary>
    /// Runs the navigation stored in AfterAuthNavigationType.
    /// </summary>
    void ReadyForNavigationAfterAuth();
}
