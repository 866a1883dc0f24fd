/*
 * Checks an email and password against the personal-cabinet service using the saved token, and
 * marks the user context as logged in only when that check succeeds.
 */
using System.Reactive;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.PersonalCabinet.Interactors;

public class CheckAccountInteractor
{
    private readonly ITokenService _tokenService;
    private readonly IUserContext _userContext;
    private readonly IPersonalCabinetService _personalCabinetService;

    public CheckAccountInteractor(ITokenService tokenService, IUserContext userContext, IPersonalCabinetService personalCabinetService)
    {
        _tokenService = tokenService;
        _userContext = userContext;
        _personalCabinetService = personalCabinetService;
    }
    
    public async Task<Result<Unit, DomainError>> CheckAccount(string email, string password)
    {
        // Without a saved token no request is made, and the token error becomes the result.
        var tokenRes = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenRes.IsFailure)
            return Result.Failure<Unit, DomainError>(tokenRes.Error);

        var checkResult = await _personalCabinetService.CheckAccount(tokenRes.Value.Token, email, password).ConfigureAwait(false);
        if (checkResult.IsSuccess)
        {
            // LogIn finishes before the result is returned, so callers already see a logged-in
            // context on success; a failed check leaves the context untouched.
            await _userContext.LogIn().ConfigureAwait(false);
        }
        
        return checkResult;
    }


}
