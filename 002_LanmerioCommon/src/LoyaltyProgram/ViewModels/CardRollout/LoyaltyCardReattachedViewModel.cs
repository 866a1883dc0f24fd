/*
 * Backs the screen shown after a loyalty card has been reattached or reissued. The texts come from
 * the navigation parameter's ReattachType, and the visual state is read from that parameter on
 * every access. Connection-error texts come from ILoyaltyManager. The continue button emits on
 * ContinueCommand, and links are handed to UrlNavigationHandler.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.Navigation;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;

public class LoyaltyCardReattachedViewModel : ScreenViewModel
{
    private readonly LoyaltyCardReattachPlasticCardNavigationParameter _reattachNavigationParameter;
    private readonly ILoyaltyManager _loyaltyManager;
    private readonly UrlNavigationHandler _urlNavigationHandler;
    private readonly Subject<Unit> _continueSubject = new Subject<Unit>();

    public LoyaltyCardReattachedViewModel(
        LoyaltyCardReattachPlasticCardNavigationParameter reattachNavigationParameter,
        ILoyaltyManager loyaltyManager,
        UrlNavigationHandler urlNavigationHandler)
    {
        _reattachNavigationParameter = reattachNavigationParameter;
        _loyaltyManager = loyaltyManager;
        _urlNavigationHandler = urlNavigationHandler;
    }

    public VisualState State => _reattachNavigationParameter.State;

    public LoyaltyCardReattachType ReattachType => _reattachNavigationParameter.ReattachType;

    /// <summary>
    /// True for exactly the two types whose Subtitle is non-empty.
    /// </summary>
    public bool HasSubtitle => _reattachNavigationParameter.ReattachType switch
    {
        LoyaltyCardReattachType.ReattachPlastic or LoyaltyCardReattachType.ReattachVirtual => true,
        _ => false
    };

    /// <summary>
    /// Only ReattachPlastic and ReattachVirtual get their own title. Every other value, including
    /// any not listed, shows the same reissue text.
    /// </summary>
    public string Title => ReattachType switch
    {
        LoyaltyCardReattachType.AfterBlock => "Мы перевыпустили вашу карту АШАН и сохранили ваши баллы!",
        LoyaltyCardReattachType.ReattachPlastic => "Отлично, ваша новая карта готова!",
        LoyaltyCardReattachType.ReattachVirtual => "Ура! Пластиковая карта активирована!",
        LoyaltyCardReattachType.BlockAndReatach => "Мы перевыпустили вашу карту АШАН и сохранили ваши баллы!",
        LoyaltyCardReattachType.None => "Мы перевыпустили вашу карту АШАН и сохранили ваши баллы!",
        _ => "Мы перевыпустили вашу карту АШАН и сохранили ваши баллы!"
    };

    /// <summary>
    /// Every other type gets an empty subtitle, which matches HasSubtitle being false.
    /// </summary>
    public string Subtitle => ReattachType switch
    {
        LoyaltyCardReattachType.ReattachPlastic => "Все ваши баллы успешно перенесены",
        LoyaltyCardReattachType.ReattachVirtual =>
        "Показывайте на кассе QR-код на карте или в приложении. Вдвойне удобно!",
        _ => string.Empty,
    };

    public string ContinueButtonText => "Продолжить";

    public string ErrorTitle => "Заблокировать карту";

    /// <summary>
    /// Read from the loyalty manager on each access; nothing is cached here.
    /// </summary>
    public string ConnectionErrorText => _loyaltyManager.ConnectionErrorText;

    public string ConnectionErrorImage => _loyaltyManager.ConnectionErrorImage;

    /// <summary>
    /// Emits when the user continues, passed through Debounce(300).
    /// </summary>
    public IObservable<Unit> ContinueCommand => _continueSubject
        .Debounce(300);

    public void OnContinueSelected()
    {
        _continueSubject.OnNext(Unit.Default);
    }

    public void HandleUrl(string url)
    {
        _urlNavigationHandler.HandleUrl(url);
    }
}
