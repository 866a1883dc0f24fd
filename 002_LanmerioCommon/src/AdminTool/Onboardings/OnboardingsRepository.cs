/*
 * Keeps the onboardings list fetched from OnboardingsService in memory and returns it on later
 * calls. The list is dropped when the active store changes or after a login, so the next call
 * fetches it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool.Onboardings.Models;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.AdminTool.Onboardings;

public class OnboardingsRepository
{
    private readonly OnboardingsService _onboardingsService;
    private List<OnboardingModel> Onboardings { get; set; }

    public OnboardingsRepository(OnboardingsService onboardingsService, IEcomContext ecomContext, IUserContext userContext)
    {
        _onboardingsService = onboardingsService;
        ecomContext.OnPropertyChanges(ec => ec.ActiveStore).Subscribe(_ =>
        {
            Onboardings = null;
        });
        userContext.AfterLoggedIn += () =>
        {
            Onboardings = null;
            return Task.CompletedTask;
        };
    }

    public async Task<Result<IEnumerable<OnboardingModel>, DomainError>> GetOnboardings()
    {
        // A null or empty list counts as no cache, so an empty server answer is requested again on
        // every call. Failures are returned without being cached.
        if (!Onboardings.IsNullOrEmpty())
        {
            return Result.Success<IEnumerable<OnboardingModel>, DomainError>(Onboardings);
        }

        var result = await _onboardingsService.GetOnboardings();
        if (result.IsFailure)
        {
            return result;
        }

        Onboardings = result.Value.ToList();

        return Result.Success<IEnumerable<OnboardingModel>, DomainError>(Onboardings);
    }
}
