/*
 * Logs in with a given token by fetching the profile, storing it in the user context, and
 * completing the login only if the profile's phone is confirmed.
 */
using System.Reactive;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Errors;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.PersonalCabinet.Interactors;

public class EmailInteractor
{
    private readonly ITokenService _tokenService;
    private readonly IUserContext _userContext;
    private readonly IPersonalCabinetService _personalCabinetService;

    public EmailInteractor(ITokenService tokenService, IUserContext userContext, IPersonalCabinetService personalCabinetService)
    {
        _tokenService = tokenService;
        _userContext = userContext;
        _personalCabinetService = personalCabinetService;
    }

    /// <summary>
    /// There are three outcomes: a failed profile request returns its error; an unconfirmed phone
    /// returns UnconfirmedPhoneError without calling LogIn; otherwise LogIn runs and Unit is
    /// returned.
    /// </summary>
    public async Task<Result<Unit, DomainError>> LoginByEmail(string token80)
    {
        var profileResult = await _personalCabinetService.GetProfile(token80);
        if (profileResult.IsSuccess)
        {
            // The profile is stored before the phone check, so it stays in the context even when
            // the login is refused.
            _userContext.Profile = profileResult.Value;
            if (!profileResult.Value.PhoneConfirmation)
                return Result.Failure<Unit, DomainError>(new UnconfirmedPhoneError());
        }
        
        // Reached on success with a confirmed phone; a failed GetProfile returns its error without LogIn.
        if (profileResult.IsFailure)
            return profileResult.Map(mdl => Unit.Default, err => err);
        await _userContext.LogIn().ConfigureAwait(false);
        return profileResult.Map(mdl => Unit.Default, err => err);
    }
}
