/*
 * Builds the texts for the screen shown after a successful login, choosing a first-login variant
 * or a returning variant from an optional Parameter. The constructor sets Title, Message and
 * PageTitle once. IsFirstLogin, ButtonTitle and ScreenName are recomputed from the same parameter,
 * and a missing parameter counts as a first login. Proceed clears the user context's first-time
 * flag, shows the home page, then emits a signal that the view observes through
 * NavigateToAskForExtraSafeCommand.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using static Lanmerio.Common.Analytics.AppAnalytics;
using Lanmerio.Common.Extensions;
using System.Reactive;
using System.Reactive.Subjects;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

public class SuccessfulLoginViewModel : ScreenViewModel
{
    #region Private modifiers

    private readonly bool _isCameFromAlreadyRegistered;
    private readonly IUserContext _userContext;
    private readonly Subject<Unit> _navigateToPinCreation = new();
    private readonly IInfoMessageService _infoMessageService;

    private readonly Parameter _parameter;

    #endregion

    #region  Constructor

    public SuccessfulLoginViewModel(Parameter parameter, IInfoMessageService infoMessageService,IUserContext userContext)
    {
        // True only when a parameter is given and its CameFrom is AlreadyRegistered; a null
        // parameter or null CameFrom gives false.
        _isCameFromAlreadyRegistered = parameter?.CameFrom == CameFrom.AlreadyRegistered;
        _infoMessageService = infoMessageService;
        _userContext = userContext;
        _parameter = parameter;

        // A null parameter counts as a first login, the same rule IsFirstLogin applies, so these
        // texts agree with the button title and screen name.
        if (parameter?.IsFirstLogin ?? true)
        {
            AppMetrica.AlreadyActiveLoyalityCardView();
            // Reads the profile at construction, so the user context must already hold a loaded
            // profile.
            Title = $"{_userContext.Profile.FirstName}, ваша карта уже активирована \nи добавлена в приложение.";
            Message = "Желаем выгодных покупок!";
            PageTitle = "Карта PELNOVEX";
        }
        else
        {
            // For example, CameFrom.AlreadyRegistered gives the phone-login hint, while any other
            // value gives the short greeting.
            Title = _isCameFromAlreadyRegistered ? "Вы успешно вошли в приложение." : "Рады вас видеть!";

            Message = _isCameFromAlreadyRegistered
                ? "В следующий раз вы можете авторизоваться по\nномеру телефона. Это быстрее и удобнее."
                : "Вы успешно вошли в систему!";
            PageTitle = "";
        }
    }

    #endregion

    #region Properties

    public string Title { get; }
    public string Message { get; }
    public string PageTitle { get; }


    public string ButtonTitle =>IsFirstLogin ? "Понятно" : "Продолжить";

    public bool IsFirstLogin => _parameter?.IsFirstLogin ?? true;

    public IObservable<Unit> NavigateToAskForExtraSafeCommand =>
        _navigateToPinCreation.Debounce();

    /// <summary>
    /// Only the first-login variant reports a screen name; otherwise it is null.
    /// </summary>
    protected override string? ScreenName => IsFirstLogin ? "loyality_already_active_card_screen" : null;

    #endregion

    #region Public methods

    public void Proceed()
    {
        // Cleared before the home page is shown and the signal is emitted.
        _userContext.IsFirstTimeLogin = false;
        _infoMessageService.ShowHomePage();
        _navigateToPinCreation.OnNext(default);
    }
    
     #endregion

     public class Parameter
     {
         public CameFrom? CameFrom { get; }

         public bool IsFirstLogin { get; set; }

         public Parameter(CameFrom? cameFrom = null, bool isFirstLogin = false)
         {
             CameFrom = cameFrom;
             IsFirstLogin = isFirstLogin;
         }
     }

     public enum CameFrom
     {
         AlreadyRegistered
     }
}
