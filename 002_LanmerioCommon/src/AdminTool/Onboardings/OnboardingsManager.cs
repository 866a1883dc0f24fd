/*
 * Decides which admin-configured onboardings to show at a screen position and records each
 * showing. The list comes from the repository and is filtered by position and by a per-onboarding
 * show count kept in MAUI Preferences under one shared store. Except at one position, it is also
 * filtered by receiving method, then ordered by priority. A separate in-memory map marks positions
 * already shown, so ShouldShowOnboardings answers false for them until the active store or
 * receiving method changes or a login happens. A login also wipes the persisted counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool.Onboardings.Models;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Storage;

namespace Lanmerio.Common.AdminTool.Onboardings;

public class OnboardingsManager
{
    private readonly OnboardingsRepository _repository;
    private readonly IEcomContext _ecomContext;
    /// <summary>
    /// Keyed by the formatted position key. A true entry means that position already displayed
    /// onboardings, and ResetShownStatus removes those entries.
    /// </summary>
    private Dictionary<string, bool> _onboardingsShownMap = new();

    private const string OnboardingsCacheSharedKey = "OnboardingShowCount";
    private const string OnboardingsShownKey = "OnboardingShown-{0}";
    private const string OnboardingsShowCountCacheKey = "OnboardingShowCount-{0}";

    public OnboardingsManager(OnboardingsRepository repository, IEcomContext ecomContext, IUserContext userContext)
    {
        _repository = repository;
        _ecomContext = ecomContext;

        ecomContext.OnPropertyChanges(ec => ec.ActiveStore).Subscribe(_ => ResetShownStatus());
        ecomContext.OnPropertyChanges(ec => ec.ReceivingMethod).Subscribe(_ => ResetShownStatus());
        userContext.AfterLoggedIn += () =>
        {
            ResetShownStatus();
            ResetShowCount();
            return Task.CompletedTask;
        };
    }

    /// <summary>
    /// Get the list of available onboardings.
    /// </summary>
    /// <returns>Result containing list of onboardings or an error.</returns>
    public async Task<Result<IEnumerable<OnboardingModel>, DomainError>> GetOnboardings(OnboardingPositionType position)
    {
        var response = await _repository.GetOnboardings();

        if (response.IsSuccess)
        {
            // The query is deferred, so show counts are read from Preferences each time the
            // sequence is enumerated. Example: with ShowCount 3 and a stored count of 2, the
            // onboarding passes. After the third OnboardingShown the count is 3 and it is dropped.
            var filteredOnboardings = response.Value
                .Where(o => o.Positions.Contains(position))
                .Where(o => GetShowCount(o.Id) < o.ShowCount);

            // The region default (no method picked yet) is treated as Delivery, so delivery-only
            // onboardings still match before the user picks a method.
            var receivingMethod = _ecomContext.ReceivingMethod != ReceivingMethod.RegionDefault
                ? _ecomContext.ReceivingMethod
                : ReceivingMethod.Delivery; // default if no ReceivingMethod is set in ecom context

            // At this position the receiving-method filter is skipped, so every onboarding passing
            // the earlier filters qualifies.
            if (position != OnboardingPositionType.BeforeAppBuyOneClickSearching)
            {
                filteredOnboardings = filteredOnboardings.Where(o => o.ReceivingMethods.Contains(receivingMethod));
            }

            // An empty match is reported as a NoDataError failure rather than as an empty success.
            return filteredOnboardings.Any()
                ? Result.Success<IEnumerable<OnboardingModel>, DomainError>(
                    filteredOnboardings.OrderBy(o => o.Priority))
                : Result.Failure<IEnumerable<OnboardingModel>, DomainError>(new NoDataError());
        }

        return response;
    }

    public async Task<bool> ShouldShowOnboardings(OnboardingPositionType position)
    {
        var showedKey = OnboardingsShownKey.Format(position.ToString());
        if (_onboardingsShownMap.ContainsKey(showedKey) && _onboardingsShownMap[showedKey])
        {
            return false;
        }

        var result = await GetOnboardings(position);
        return result.IsSuccess && result.Value.Any();
    }
    
    public void OnboardingShown(string id, OnboardingPositionType position)
    {
        _onboardingsShownMap[OnboardingsShownKey.Format(position.ToString())] = true;
        // Increments the persisted count for this id by reading and then writing it, starting from
        // 0 when absent. The position is marked shown at the same time.
        Preferences.Set(OnboardingsShowCountCacheKey.Format(id), GetShowCount(id) + 1, OnboardingsCacheSharedKey);
    }

    private int GetShowCount(string id)
    {
        var count = Preferences.Get(OnboardingsShowCountCacheKey.Format(id), 0, OnboardingsCacheSharedKey);
        return count;
    }

    private void ResetShownStatus()
    {
        foreach (var position in (OnboardingPositionType[])Enum.GetValues(typeof(OnboardingPositionType)))
        {
            _onboardingsShownMap.Remove(OnboardingsShownKey.Format(position.ToString()));
        }
    }

    private void ResetShowCount()
    {
        // Clears every stored show count at once, because all of them live in the one shared
        // Preferences store.
        Preferences.Clear(OnboardingsCacheSharedKey);
    }
}
