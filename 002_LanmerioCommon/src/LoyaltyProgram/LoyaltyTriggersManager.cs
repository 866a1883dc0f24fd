/*
 * Decides whether the two loyalty promo steps may appear and which configured text lists they
 * display. Configuration is read from the admin context on every access, and the per-user show
 * count lives in the user context. Two instance flags record whether a step was shown in this
 * window lifecycle. Showing step one, or logging in, sets both flags, which closes the Home path
 * of both steps, and an enabled step two turns step one off for both sources.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Cashback.Cache;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;

namespace Lanmerio.Common.LoyaltyProgram;

/// <summary>
/// Менеджер триггеров программы лояльности <see cref="ILoyaltyTriggersManager"/>
/// </summary>
public class LoyaltyTriggersManager : ILoyaltyTriggersManager
{
    private readonly ICashbackCacheService _cashbackCacheService;
    private readonly IUserContext _userContext;
    private readonly IAdminContext _adnimContext;
    /// <summary>
    /// Re-read on each use; when the app config or its loyalty section is null, a fresh default
    /// Loyalty is built, so callers never see null here.
    /// </summary>
    private Loyalty _loyalty => _adnimContext.AppConfig?.Loyalty ?? new Loyalty();

    /// <summary>
    /// Первый шаг был показан в текущем жизненном цикле окна
    /// </summary>
    private bool isStepOneShownOnCurrentLifecycle;

    /// <summary>
    /// Второй шаг был показан в текущем жизненном цикле окна
    /// </summary>
    private bool isStepTwoShownOnCurrentLifecycle;

    public LoyaltyTriggersManager(IAdminContext adnimContext, ICashbackCacheService cashbackCacheService, IUserContext userContext)
    {
        _cashbackCacheService = cashbackCacheService;
        _userContext = userContext;
        _adnimContext = adnimContext;
        _userContext.AfterLoggedIn += OnLoggedIn;
    }

    /// <summary>
    /// Сколько раз показать первый шаг
    /// </summary>
    public int StepOneNumbersToShow => _loyalty.StepOne?.TimesToShowCount ?? 0;

    public string APayRefillString => _loyalty.StepTwo?.APayRefillText ?? string.Empty;

    public string PersonalDataWarningString => _loyalty.StepTwo?.PersonalDataWarningText ?? string.Empty;

    public string RegistrationSuccessfulString => _loyalty.StepTwo?.RegistrationSuccessfulText ?? string.Empty;

    public string LanmerioPayInfoMessage => _loyalty.StepTwo?.LanmerioPayInfoMessage ?? string.Empty;

    public bool IsStepOneLoyaltyEnabled(LoyaltyTriggerSource source)
    {
        if (_loyalty.StepOne == null)
        {
            return false;
        }

        // An enabled step two takes precedence and hides step one for every source.
        if (_loyalty.StepTwo != null && _loyalty.StepTwo.IsEnabled)
        {
            return false;
        }

        // Home needs the stored count below the configured limit. With a limit of 3 and 3 shows
        // recorded this is false, and a missing TimesToShowCount gives a limit of 0.
        if (_userContext.LoyaltyTriggersTimesShown < StepOneNumbersToShow
           && _loyalty.StepOne.IsEnabled && !isStepOneShownOnCurrentLifecycle &&
            source == LoyaltyTriggerSource.Home)
        {
            return true;
        }

        // Cashback ignores both the count and the lifecycle flag and needs only the enabled
        // switch.
        if (_loyalty.StepOne.IsEnabled && source == LoyaltyTriggerSource.Cashback)
        {
            return true;
        }

        return false;
    }

    public bool IsStepTwoLoyaltyEnabled(LoyaltyTriggerSource source)
    {
        var flag = _userContext.Profile?.LoyaltyFlag ?? false;
        if (_loyalty.StepTwo == null)
        {
            return false;
        }

        if (_loyalty.StepTwo.IsEnabled && !isStepTwoShownOnCurrentLifecycle && source == LoyaltyTriggerSource.Home)
        {
            return true;
        }

        // Cashback shows step two only while the profile's LoyaltyFlag is not true; a missing
        // profile counts as false.
        if (_loyalty.StepTwo.IsEnabled && flag == false && source == LoyaltyTriggerSource.Cashback)
        {
            return true;
        }

        return false;
    }

    public List<string> ShowStepOneLoyalty(LoyaltyTriggerSource source)
    {
        var strings = new List<string>();
        switch (source)
        {
            case LoyaltyTriggerSource.Home:
            {
                // The show counter grows only when step one really qualifies; otherwise Home falls
                // back to step two's start text without checking whether step two is enabled.
                if (IsStepOneLoyaltyEnabled(LoyaltyTriggerSource.Home))
                {
                    strings = _loyalty.StepOne?.LoyaltyPopupTexts;
                    _userContext.LoyaltyTriggersTimesShown = _userContext.LoyaltyTriggersTimesShown + 1;
                }
                else
                {
                    strings = _loyalty.StepTwo?.OnStartTriggerText;
                }
            }
                break;
            case LoyaltyTriggerSource.Cashback:
                strings = _loyalty.StepOne?.LanmerioPayPopupTexts;
                break;
        }

        // Both flags are set whatever the source, so after one show neither step passes its Home
        // check again in this lifecycle.
        isStepOneShownOnCurrentLifecycle = true;
        isStepTwoShownOnCurrentLifecycle = true;

        return strings ?? new List<string>();
    }

    public List<string> ShowStepTwoLoyalty()
    {
        var strings = new List<string>();

        // A null balance counts as zero and gets the zero-balance texts; a negative balance
        // matches neither branch and returns an empty list.
        if (_cashbackCacheService.CashbackBalance.GetValueOrDefault() == 0)
        {
            strings = _loyalty.StepTwo?.ZeroBalanceText ?? new List<string>();
        }
        else if (_cashbackCacheService.CashbackBalance.GetValueOrDefault() > 0)
        {
            strings = _loyalty.StepTwo?.PositiveBalanceTexts ?? new List<string>();
        }

        return strings;
    }

    private Task OnLoggedIn()
    {
        isStepOneShownOnCurrentLifecycle = true;
        isStepTwoShownOnCurrentLifecycle = true;
        return Task.CompletedTask;
    }
}
