/*
 * Keeps the user's loyalty card cached in the user context and refreshes it from the card service.
 * A refresh trigger fires on resume and every 15 minutes. It is sampled at most once per 5
 * seconds, and a successful fetch pushes the new QR text through CodeUpdatedCommand. Login forces
 * a fresh fetch. On success, the block and reissue calls replace the cached card with a copy built
 * locally. The state queries check the profile first and only then ask the loyalty manager for the
 * balance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Errors;
using Lanmerio.Common.LoyaltyProgram.Extensions;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.Services;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.LoyaltyProgram;

/// <summary>
/// Менеджер карты лояльности
/// </summary>
public class LoyaltyCardManager : ILoyaltyCardManager, IApplicationStateObserver
{
    /// <summary>
    /// Минимальный период обновления карты (15 минут)
    /// </summary>
    private const int CardUpdateIntervalMinutes = 15;

    /// <summary>
    /// Минимальный период обновления карты (5 секунд)
    /// </summary>
    private const int CardUpdateCooldownSeconds = 5;

    private readonly ILoyaltyCardService _loyaltyCardService;
    private readonly ILoyaltyManager _loyaltyManager;
    private readonly IUserContext _userContext;

    /// <summary>
    /// Subject для отправки обновлённого QR-кода
    /// </summary>
    /// <remarks>
    /// Связано с триггером <see cref="UpdateCodeCommand"/>
    /// </remarks>
    public UICommand<string> CodeUpdatedCommand { get; } = new();


    /// <summary>
    /// Subject для обновления карты
    /// </summary>
    /// <remarks>
    /// Троттлинг события: 5 секунд. <para />
    ///
    /// События, вызываемые:<para />
    ///
    /// 1. Приложение снова активно (см. <see cref="OnResumed"/>)<para />
    /// 2. Этот триггер возникает каждые 15 минут
    /// </remarks>
    public UICommand UpdateCodeCommand { get; } = new();

    public LoyaltyCardManager(ILoyaltyCardService loyaltyCardService, ILoyaltyManager loyaltyManager,
        IUserContext userContext)
    {
        _loyaltyCardService = loyaltyCardService;
        _loyaltyManager = loyaltyManager;
        _userContext = userContext;

        _userContext.AfterLoggedIn += AfterLoggedIn;

        // Sample passes on only the latest trigger at the end of each 5-second window and drops
        // the rest, so a resume right after an interval tick yields one refresh, not two.
        UpdateCodeCommand
            .Sample(TimeSpan.FromSeconds(CardUpdateCooldownSeconds))
            .PerformDebouncingTask(UpdateLoyaltyCard)
            .Subscribe();

        // Добавляем триггер на события обновления по ЛК
        Observable
            .Interval(TimeSpan.FromMinutes(CardUpdateIntervalMinutes))
            .Subscribe(_ => UpdateCodeCommand.Trigger());
    }

    /// <summary>
    /// Получить карту лояльности
    /// </summary>
    public async Task<Result<LoyaltyCardEntity, DomainError>> GetLoyaltyCard(CancellationToken token, bool forceUpdate = false, int timeout = 15)
    {
        // A cached card is returned without a service call unless forceUpdate is set; the login
        // handler always sets it.
        if (_userContext.LoyaltyCard != null && !forceUpdate)
        {
            return _userContext.LoyaltyCard;
        }

        try
        {
            var result = await _loyaltyCardService.GetLoyaltyCode(token, timeout);

            if (result.IsSuccess)
            {
                _userContext.SetLoyaltyCard(result.Value);
                return _userContext.LoyaltyCard;
            }

            return Result.Failure<LoyaltyCardEntity, DomainError>(result.Error);
        }
        catch
        {
            // Any exception from the service call, not only cancellation through the token, is
            // reported as a CancellationError.
            return Result.Failure<LoyaltyCardEntity, DomainError>(new CancellationError());
        }
    }

    /// <summary>
    /// Background refresh fed by the sampled trigger, using a 3-second timeout and no cancellation;
    /// a failed fetch leaves the cached card and CodeUpdatedCommand subscribers untouched.
    /// </summary>
    private async Task UpdateLoyaltyCard()
    {
        var result = await _loyaltyCardService.GetLoyaltyCode(CancellationToken.None, 3);

        if (result.IsFailure)
        {
            return;
        }

        _userContext.SetLoyaltyCard(result.Value);

        // Subscribers hear only non-blank QR codes, while the card itself is cached even when its
        // code is blank.
        if (!string.IsNullOrWhiteSpace(result.Value.QrCode))
        {
            CodeUpdatedCommand.Trigger(result.Value.QrCode);
        }
    }

    /// <summary>
    /// Блокировать текущую карту лояльности
    /// </summary>
    public async Task<Result<Unit, DomainError>> BlockCardAsync()
    {
        var result = await _loyaltyCardService.BlockCardAsync();

        var currentCardLocal = _userContext.LoyaltyCard;
        
        // With no cached card nothing is stored locally; otherwise a new entity copies each field
        // of the old card and only changes the status to Blocked. The service result is returned
        // either way.
        if (result.IsSuccess && currentCardLocal != null)
        {
            _userContext.LoyaltyCard = new LoyaltyCardEntity
            {
                CardStatus = LoyaltyCardStatus.Blocked,
                CardNumber = currentCardLocal.CardNumber,
                Cvc = currentCardLocal.Cvc,
                EPointsAmount = currentCardLocal.EPointsAmount,
                StampsAmount = currentCardLocal.StampsAmount,
                PointsAmount = currentCardLocal.PointsAmount,
                QrCode = currentCardLocal.QrCode
            };
        }
        
        return result;
    }

    /// <summary>
    /// Блокировать и перевыпустить новую карту лояльности
    /// </summary>
    public async Task<Result<Unit, DomainError>> BlockAndReissueCardAsync(string? cardNumber = default, string? cardCvc = default)
    {
        if (!string.IsNullOrWhiteSpace(cardNumber))
        {
            // Strips all whitespace, so a typed "2012 3456" is compared and sent as "20123456";
            // the 60-second regex timeout bounds the match.
            cardNumber = Regex.Replace(cardNumber, @"\s+", string.Empty, RegexOptions.None, TimeSpan.FromSeconds(60));
        }
        
        var oldCardNumber = _userContext.LoyaltyCard?.CardNumber;
        // The reissue is refused locally only when the cached number starts with "201" and equals
        // the cleaned argument. A null or blank argument never equals a non-blank cached number,
        // so in that case the service is still called.
        if (!string.IsNullOrWhiteSpace(oldCardNumber) 
            && oldCardNumber.StartsWith("201") 
            && oldCardNumber == cardNumber)
        {
            return Result.Failure<Unit, DomainError>(new CardNumberDuplicateError());
        }
        
        var result = await _loyaltyCardService.BlockAndReissueCardAsync(cardNumber, cardCvc);

        if (result.IsSuccess)
        {
            // The number is taken from the cardNumber argument when given, otherwise from the card
            // cached before the reissue. CVC, QR and balances are cleared until the next fetch fills them.
            _userContext.LoyaltyCard = new LoyaltyCardEntity
            {
                CardNumber = string.IsNullOrWhiteSpace(cardNumber) ? _userContext.LoyaltyCard?.CardNumber : cardNumber,
                CardStatus = LoyaltyCardStatus.Active,
                Cvc = null,
                EPointsAmount = 0,
                StampsAmount = 0,
                PointsAmount = 0,
                QrCode = null
            };
        }

        return result;
    }

    /// <summary>
    /// Проверить необходимость <br />
    /// 1. Авторизации <br />
    /// 2. Выпуска карты лояльности
    /// </summary>
    public async Task<bool> IsCardSilentRolloutNeeded()
    {
        // Rollout is considered only for a profile with a birthday, LoyaltyFlag set to true and an
        // empty LoyaltyId; a missing profile fails the first check and returns false.
        if (_userContext.Profile is not { Birthday: not null }
            || _userContext.Profile?.LoyaltyFlag != true
            || !string.IsNullOrEmpty(_userContext.Profile?.LoyaltyId))
        {
            return false;
        }

        // The interval constant, 15, is what gets passed as the argument here and in GetCardState.
        await _loyaltyManager.GetBalanceAsync(CardUpdateIntervalMinutes);

        // A missing cached card counts as not blocked, so the result is then true.
        return _userContext.LoyaltyCard?.CardStatus != LoyaltyCardStatus.Blocked;
    }

    /// <summary>
    /// Получить состояние карты лояльности
    /// </summary>
    public async Task<LoyaltyCardState> GetCardState()
    {
        // An empty LoyaltyId yields NotRollout without calling the loyalty manager at all.
        if (string.IsNullOrEmpty(_userContext.Profile?.LoyaltyId))
        {
            return LoyaltyCardState.NotRollout;
        }

        await _loyaltyManager.GetBalanceAsync(CardUpdateIntervalMinutes);

        // Only ClosedByFraud maps to Blocked; any other status not listed, or a null cached card,
        // falls through to Active.
        return _userContext.LoyaltyCard?.CardStatus switch
        {
            LoyaltyCardStatus.NotRollout or LoyaltyCardStatus.SilentRollout => LoyaltyCardState.NotRollout,
            LoyaltyCardStatus.ClosedByFraud => LoyaltyCardState.Blocked,
            _ => LoyaltyCardState.Active
        };
    }

    public Task<Result<LoyaltyEnrollmentModel, DomainError>> EnrollVirtualCard()
    {
        return _loyaltyCardService.EnrollVirtualCard();
    }

    public Task<Result<LoyaltyEnrollmentModel, DomainError>> EnrollPlasticCard(LoyaltyCardEntity card)
    {
        return _loyaltyCardService.EnrollPlasticCard(card);
    }

    private Task AfterLoggedIn()
    {
        // A forced fetch after login, with a timeout of 15 taken from the interval constant,
        // replacing any card cached before.
        return GetLoyaltyCard(CancellationToken.None, true, CardUpdateIntervalMinutes);
    }
    
    public void OnResumed()
    {
        // Goes through the same 5-second sample as the periodic tick, so resumes in quick
        // succession collapse into one refresh.
        UpdateCodeCommand.Trigger();
    }

    public void Start() { }
    public void OnPaused() { }
}
