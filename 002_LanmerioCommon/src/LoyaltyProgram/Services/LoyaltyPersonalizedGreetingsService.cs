/*
 * Fetches personalized greetings from the admin tool. It gets the device key from the authorizer,
 * turns the user's categories into slug names and sends them in one request. It returns the
 * greetings or a DomainError.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Mappers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.Services.Infrastructure;
using Lanmerio.Common.Networking;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Services;

/// <summary>
/// Greetings of the admin tool for the user's categories (old user, retired), asked with the
/// device key of the admin tool.
/// </summary>
public class LoyaltyPersonalizedGreetingsService : ILoyaltyPersonalizedGreetingsService
{
    private readonly ILoyaltyProgramAdminApi _api;
    private readonly IAdminToolAuthorizer _authorizer;
    private readonly IRequestExecutor _requestExecutor;

    public LoyaltyPersonalizedGreetingsService(ILoyaltyProgramAdminApi api, IAdminToolAuthorizer authorizer, IRequestExecutor requestExecutor)
    {
        _api = api;
        _authorizer = authorizer;
        _requestExecutor = requestExecutor;
    }

    public async Task<Result<IEnumerable<LoyaltyProgramGreetingDto>, DomainError>> GetGreetingAsync(
        LoyaltyUserCategoriesEntity userCategories)
    {
        // Without a key no request is sent, and the authorizer's error is converted to a
        // DomainError.
        var tokenResult = await _authorizer.UdidKey().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<IEnumerable<LoyaltyProgramGreetingDto>, DomainError>(tokenResult.Error.ToBaseDomainError());
        }

        // Materialized once, so the request gets an array of category names.
        var slugs = LoyaltyProgramMappers.GetCategoriesDtoNames(userCategories).ToArray();

        // Runs with the executor's own timeout, since this method takes no timeout parameter.
        var result = await _requestExecutor.Execute(
            ct => _api.GetGreetingsForTheUser(tokenResult.Value, slugs, ct)).ConfigureAwait(false);

        // A null reply becomes an empty sequence, so a success never carries null.
        return result.Map(
            dto => dto ?? Enumerable.Empty<LoyaltyProgramGreetingDto>(),
            err => err.ToBaseDomainError());
    }
}
