/*
 * Serves loyalty data to the app. It calls balance, social-status and expiration services, exposes
 * admin configuration flags, and keeps the user context and a cache in step. The constructor hooks
 * UpdateSocialStatus to the user context's login event, so every login refreshes the profile's
 * employee and social-status flags, the segments and the stamps configuration. GetBalanceAsync
 * saves a fresh balance in the cache under a fixed key and in the user context, and falls back to
 * that cached entity when the service fails. Other methods unwrap service Results and turn empty
 * lists into NoDataError.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.LoyaltyProgram.Services;
using Lanmerio.Common.LoyaltyProgram.Models;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using System.Linq;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Cache;
using Lanmerio.Common.LoyaltyProgram.Extensions;

namespace Lanmerio.Common.LoyaltyProgram.Managers
{
    public class LoyaltyManager : ILoyaltyManager
    {
        private readonly ILoyaltyProgramBalanceService _loyaltyProgramBalanceService;
        private readonly ILoyaltySocialStatusService _loyaltySocialStatusService;
        private readonly IAdminContext _adminContext;
        private readonly IUserContext _userContext;
        private readonly ICache _cache;
        private readonly ILoyaltyPointsExpirationService _loyaltyPointsExpirationService;

        public LoyaltyManager(ILoyaltyProgramBalanceService loyaltyProgramBalanceService, ILoyaltySocialStatusService loyaltySocialStatusService, IAdminContext adminContext, IUserContext userContext, ICache cache, ILoyaltyPointsExpirationService loyaltyPointsExpirationService)
        {
            _loyaltyProgramBalanceService = loyaltyProgramBalanceService;
            _loyaltySocialStatusService = loyaltySocialStatusService;
            _adminContext = adminContext;
            _cache = cache;
            _userContext = userContext;
            _loyaltyPointsExpirationService = loyaltyPointsExpirationService;

            // The handler is an async lambda on an event, so the event source does not await it
            // and the status update finishes after login returns.
            _userContext.AfterLoggedIn += async () => await UpdateSocialStatus();
        }

        /// <summary>
        /// These config properties are read live on each access. A missing AppConfig or
        /// LoyaltyConfig means disabled for flags and an empty string for texts.
        /// </summary>
        public bool IsEPointsEnabled => _adminContext.AppConfig?.LoyaltyConfig?.EPointsBalanceEnabled == true;

        public string ConnectionErrorText => _adminContext.AppConfig?.LoyaltyConfig?.ConnectionErrorText ?? string.Empty;

        public string ConnectionErrorImage => _adminContext.AppConfig?.LoyaltyConfig?.ConnectionErrorImage ?? string.Empty;

        /// <summary>
        /// True if either transfer target is enabled; false only when both are off.
        /// </summary>
        public bool IsPointsTransferEnabled => IsPointsTransferToUserEnabled || IsPointsTransferToLanmerioFundEnabled;

        public bool IsPointsTransferToUserEnabled => _adminContext.AppConfig?.LoyaltyConfig?.IsPointsTransferToUserEnabled == true;

        public bool IsPointsTransferToLanmerioFundEnabled => _adminContext.AppConfig?.LoyaltyConfig?.IsPointsTransferToLanmerioFundEnabled == true;

        public string PointsTransferDisabledMessage => _adminContext.AppConfig?.LoyaltyConfig?.PointsTransferDisabledMessage ?? string.Empty;

        public string PointsTransferToLanmerioFundDisabledMessage => _adminContext.AppConfig?.LoyaltyConfig?.PointsTransferToLanmerioFundDisabledMessage ?? string.Empty;

        public string PointsTransferToUserDisabledMessage => _adminContext.AppConfig?.LoyaltyConfig?.PointsTransferToUsersDisabledMessage ?? string.Empty;

        /// <summary>
        /// Only GetBalanceAsync sets this, and it stays true even when the cached balance is
        /// served.
        /// </summary>
        public bool IsConnectionLost { get; private set; } = false;

        public async Task UpdateSocialStatus(bool updateProfile = true)
        {
            // The timeout value 15 is passed through unchanged to the social-status service.
            var (isSuccess, _, socialStatusResponse) = await GetSocialStatusAsync(15);

            if (_userContext.Profile != null)
            {
                // On failure both flags become false. The employee flag is set first because the
                // next line reads it. For example, success with Code "FLAG_EMPLOYEE" and Value
                // true gives employee true and confirmed false.
                _userContext.Profile.IsLanmerioEmployee = isSuccess && socialStatusResponse.Code == "FLAG_EMPLOYEE";
                _userContext.Profile.IsConfirmedSocialStatus = isSuccess && socialStatusResponse.Value && !_userContext.Profile.IsLanmerioEmployee;

                if (isSuccess)
                {
                    // Segments and stamps configuration change only on success; after a failure
                    // the earlier segments remain.
                    _userContext.LoyaltyProgramSegments = socialStatusResponse.Segments.Select(x => x.Code).ToList();

                    if (_adminContext.AppConfigIsNotNull)
                    {
                        _adminContext.AppConfig?.StampsConfig?.SetSocialStatus(socialStatusResponse);
                    }
                }

                // Login calls this with the default true, so the profile change is pushed to
                // listeners each time.
                if (updateProfile) {
                    _userContext.UpdateProfileWithNotify(_userContext.Profile, true);
                }
            }
        }

        public IEnumerable<HintEntity> ProduceHintsList()
        {
            var list = new List<HintEntity>();
            // The points hint is always added, so the list is never empty and Last() below cannot
            // throw.
            list.Add(new HintEntity { Text = new Common.AttributedText("{0} Они начисляются вам при каждой покупке:", new string[] { "Это баллы." }) });

            if (IsEPointsEnabled) 
                list.Add(new HintEntity { Text = new Common.AttributedText("{0} Они начисляются за каждую вторую покупку на сумму от 500 ₽", new string[] { "Это экспресс-баллы." })});

            if (_adminContext.AppConfig?.StampsConfig?.ShowStampsBalance == true)
                list.Add(new HintEntity { Text = new Common.AttributedText("{0} Они начисляются за каждые 300 ₽ в чеке", new string[] { "Это Марки." })});

            // Indices run 0 to n-1 in insertion order. For example, with e-points off and stamps
            // shown, the list has two hints with indices 0 and 1, and the second is marked last.
            list.Last().IsLast = true;
            for (int i = 0; i < list.Count; i++)
            {
                list[i].Index = i;
            }

            return list;
        }

        public async Task<Result<LoyaltyCardEntity, DomainError>> GetBalanceAsync(int timeout = 15)
        {
            var result = await _loyaltyProgramBalanceService.GetBalanceAsync(timeout);
            IsConnectionLost = result.IsFailure;

            // The cache fallback applies only when the context already holds a card. The cached
            // entity is returned without updating the context.
            if (result.IsFailure)
            {
                if (_userContext.LoyaltyCard != null)
                {
                    var cachedLoyaltyProgramBalance = await _cache.TryGet<LoyaltyCardEntity>("CachedLoyaltyCardEntity");

                    if (cachedLoyaltyProgramBalance != null)
                    {
                        return cachedLoyaltyProgramBalance;
                    }
                }

                return Result.Failure<LoyaltyCardEntity, DomainError>(result.Error);
            }

            // The cache is written before the context, so a later failed call can serve this
            // balance.
            await _cache.Save("CachedLoyaltyCardEntity", result.Value);
            // Passing true stamps LastBalanceUpdateTime with the current time before the fields
            // are copied into the context.
            _userContext.SetLoyaltyCardProperties(result.Value, true);
            return result.Value;
        }

        public async Task<Result<ExpirationPointsEntity, DomainError>> GetExpirationPointsAndDate(int timeout = 15)
        {
            var result = await _loyaltyPointsExpirationService.GetPointsExpirationsAsync(timeout);

            if (result.IsSuccess)
            {
                // A successful but empty list becomes NoDataError, so callers see a failure rather
                // than a zero entry.
                if (!result.Value.Any())
                {
                    return Result.Failure<ExpirationPointsEntity, DomainError>(new NoDataError());
                }

                // Picks the entry with the earliest date. OrderBy is stable, so among equal dates
                // the first entry in service order wins.
                var EarliestExpirationEntry = result.Value.OrderBy(dt => dt.ExpirationDate).First();

                return 
                    new ExpirationPointsEntity()
                    {
                        Points = EarliestExpirationEntry.Points,
                        ExpirationDate = EarliestExpirationEntry.ExpirationDate
                    };
            }

            return Result.Failure<ExpirationPointsEntity, DomainError>(result.Error);
        }

        public async Task<Result<DelayedPointsEntity, DomainError>> GetDelayedPoints(int timeout = 15)
        {
            var result = await _loyaltyPointsExpirationService.GetDelayedPointsAsync(timeout);

            if (result.IsSuccess)
            {
                // An empty DelayedPoints collection is reported as NoDataError, not as an empty
                // success.
                if (!result.Value.DelayedPoints.Any())
                {
                    return Result.Failure<DelayedPointsEntity, DomainError>(new NoDataError());
                }

                return result.Value;
            }

            return Result.Failure<DelayedPointsEntity, DomainError>(result.Error);
        }

        public async Task<Result<LoyaltyProgramSocialStatusResponse, DomainError>> GetSocialStatusAsync(int timeout = 15)
        {
            var result = await _loyaltySocialStatusService.GetSocialStatusAsync(timeout);

            if (result.IsFailure)
            {
                // Failures are rewrapped with the same error; a success passes through unchanged.
                return Result.Failure<LoyaltyProgramSocialStatusResponse, DomainError>(result.Error);
            }

            return result;
        }
    }
}
