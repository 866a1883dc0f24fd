/*
 * Drives the screen shown after sign-up, whose title and analytics screen name depend on whether a
 * plastic card was activated or a virtual card was created. The constructor logs an activation
 * event only when ExistsPlasticCard is true. Proceed shows the home page and then signals the
 * extra-safety step. GoToProfile logs a button click, sets the login manager's
 * ShouldNavigateToProfile flag and signals profile navigation. Each signal reaches the view
 * through a Subject wrapped by Debounce.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Lanmerio.Common.Analytics;
using static Lanmerio.Common.Analytics.AppAnalytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Analytics.Loymax;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

public class SuccessfulSignUpViewModel : ScreenViewModel
{
    private readonly Parameter _parameter;
    private readonly IInfoMessageService _infoMessageService;
    private readonly ILoginManager _loginManager;
    private readonly LoymaxPushTokenService _loymaxPushTokenService;
    private readonly Subject<Unit> _goToProfileSubject = new();
    private readonly Subject<Unit> _navigateAskForExtraSafe = new();

    public SuccessfulSignUpViewModel(Parameter parameter, IInfoMessageService infoMessageService,
        ILoginManager loginManager, IUserContext userContext,LoymaxPushTokenService loymaxPushTokenService)
    {
        _parameter = parameter;
        _infoMessageService = infoMessageService;
        _loginManager = loginManager;

        // The null-safe comparison means a missing parameter skips the event instead of throwing.
        if (parameter?.ExistsPlasticCard == true)
            AppMetrica.ActivationLoyaltyCardSuccess();

        _loymaxPushTokenService = loymaxPushTokenService;
    }

    /// <summary>
    /// Reads _parameter without a null check, so every property built on it needs a non-null
    /// Parameter.
    /// </summary>
    public bool HasExistisPlasticCard => _parameter.ExistsPlasticCard;

    public string Title => _parameter.ExistsPlasticCard
        ? "Поздравляем!\nВы активировали пластиковую карту"
        : "Поздравляем!\nВы создали виртуальную карту";

    public string Message =>
        "Теперь вы можете получать баллы,\nоплачивать баллами будущие покупки,\nа также покупать товары\nпо специальной цене!";

    public string ProceedButtonTitle => "Продолжить";

    public string GoToProfileButtonTitle => "Перейти в профиль";

    public IObservable<Unit> NavigateToAskForExtraSafeCommand =>
        _navigateAskForExtraSafe.Debounce();

    public IObservable<Unit> NavigateToProfileCommand =>
        _goToProfileSubject.Debounce();

    /// <summary>
    /// ExistsPlasticCard true gives "loyality_card_activation_success", and false gives
    /// "loyality_registration_success".
    /// </summary>
    protected override string? ScreenName =>
        HasExistisPlasticCard ? "loyality_card_activation_success" : "loyality_registration_success";

    public void Proceed()
    {
        _infoMessageService.ShowHomePage();
        _navigateAskForExtraSafe.OnNext(default);
    }

    public void GoToProfile()
    {
        AppAnalytics.Firebase.ButtonClick("entry_reg_tap_on_profile");
        // The flag is set before the signal fires, so it already holds when profile navigation is
        // emitted.
        _loginManager.ShouldNavigateToProfile = true;
        _goToProfileSubject.OnNext(default);
    }

    public class Parameter
    {
        /// <summary>
        /// Defaults to false, so a Parameter left unset yields the virtual-card title and the
        /// registration screen name.
        /// </summary>
        public bool ExistsPlasticCard { get; set; }
    }
}
