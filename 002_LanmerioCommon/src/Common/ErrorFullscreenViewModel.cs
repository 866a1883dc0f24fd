/*
 * Supplies the texts and button visibility for a full-screen error page. The Parameter picks a
 * FullscreenErrorType, and Title, Message and ButtonText each look that type up in one of three
 * dictionaries keyed the same way. The close button follows the Parameter, while the loyalty QR
 * button follows the user's sign-in state. The commands are exposed for the view to bind.
 */
using System.Collections.Generic;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.Common;

public class ErrorFullscreenViewModel : ScreenViewModel, IYandexMetricaScreenViewModel
{
    private readonly IUserContext _userContext;
    private readonly Parameter _parameter;

    /// <summary>
    /// Each of the three text maps has entries for Retry and IncorrectAddress only; any other
    /// ErrorType makes the matching property throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<FullscreenErrorType, string> _titleValues = new()
    {
        { FullscreenErrorType.Retry, "Упс! Что-то пошло не так." },
        { FullscreenErrorType.IncorrectAddress, "Адрес не соответствует выбранному магазину." }
    };
    private readonly Dictionary<FullscreenErrorType, string> _messageValues = new()
    {
        { FullscreenErrorType.Retry, "Небольшие технические проблемы,\nпопробуйте обновить экран." },
        { FullscreenErrorType.IncorrectAddress, "Выберите ближайший магазин на экране корзины и повторите попытку." }
    };
    private readonly Dictionary<FullscreenErrorType, string> _buttonValues = new()
    {
        { FullscreenErrorType.Retry, "Повторить" },
        { FullscreenErrorType.IncorrectAddress, "Вернуться в корзину" }
    };
    
    public ErrorFullscreenViewModel(IUserContext userContext, Parameter parameter)
    {
        _userContext = userContext;
        _parameter = parameter;
    }
    
    public UICommand OnNextCommand { get; private set; } = new UICommand();

    public UICommand OnCloseCommand { get; private set; } = new UICommand();
    
    
    public UICommand OnQRCodeCommand { get; private set; } = new UICommand();
    
    public string Title => _titleValues[_parameter.ErrorType];
    
    public string Message => _messageValues[_parameter.ErrorType];
    
    public string ButtonText => _buttonValues[_parameter.ErrorType];
    
    public bool IsCloseButtonVisible => _parameter.IsCloseButtonVisible;
    
    /// <summary>
    /// Constant false, so the action button is reported hidden for every error type.
    /// </summary>
    public bool IsActionButtonVisible => false;
    
    /// <summary>
    /// Both conditions must hold: an authorized user whose Profile is still null gets no QR button.
    /// </summary>
    public bool IsQRCodeButtonVisible => _userContext.Authorized && _userContext.Profile is not null;

    public string QRCodeButtonText => "Показать карту лояльности";
    
    string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => "";
    
    string IYandexMetricaScreenViewModel.ScreenName => "ErrorFullscreen";
    
    /// <summary>
    /// Immutable input chosen by whoever opens the screen: which error texts to show and whether a
    /// close button is offered.
    /// </summary>
    public class Parameter
    {
        public Parameter(FullscreenErrorType errorType, bool isCloseButtonVisible)
        {
            ErrorType = errorType;
            IsCloseButtonVisible = isCloseButtonVisible;
        }
        
        public FullscreenErrorType ErrorType { get; }
        
        public bool IsCloseButtonVisible { get; }
    }
}
