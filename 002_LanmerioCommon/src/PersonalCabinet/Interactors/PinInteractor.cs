/*
 * Drives phone-based sign-in. SendPin asks the service to check a phone and records the returned
 * status in the user context, VerifyPin classifies the user from the fetched profile, and
 * VerifyPhone confirms a pin and then logs the context in. The constructor subscribes to the
 * context's AfterLoggedIn event, so whenever that event fires the profile is synced through
 * ProfileInteractor.
 */
using System.Reactive;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Extensions;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.PersonalCabinet.Interactors;

public class PinInteractor
{
    private readonly ITokenService _tokenService;
    private readonly IUserContext _userContext;
    private readonly IPersonalCabinetService _personalCabinetService;
    private readonly ProfileInteractor _profileInteractor;
    private readonly IDeviceService _deviceService;

    public PinInteractor(ITokenService tokenService, IUserContext userContext, IPersonalCabinetService personalCabinetService, ProfileInteractor profileInteractor, IDeviceService deviceService)
    {
        _tokenService = tokenService;
        _userContext = userContext;
        _personalCabinetService = personalCabinetService;
        _profileInteractor = profileInteractor;
        _deviceService = deviceService;

        _userContext.AfterLoggedIn += AfterLoggedIn;
    }
    
    public async Task<Result<int, DomainError>> SendPin(string phone, bool needHash)
    {
        // SendPin reads Token20 rather than the saved token that the other methods here use; if
        // that fails, its error is returned and no phone check is made.
        var token = await _tokenService.Token20().ConfigureAwait(false);
        if (token.IsFailure)
            return Result.Failure<int, DomainError>(token.Error);

        var setPinResult = await _personalCabinetService
            .CheckPhone(token.Value.Token, phone, _deviceService.Udid, needHash).ConfigureAwait(false);
        
        if (setPinResult.IsFailure)
            return Result.Failure<int, DomainError>(setPinResult.Error);
        
        // The status is kept in the context, and IsJustRegistered is true only when the status
        // equals 1. The caller receives the same status cast to int.
        _userContext.PhoneStatus = setPinResult.Value;
        _userContext.IsJustRegistered = _userContext.PhoneStatus == 1;
        return (int)setPinResult.Value;
    }
    
    /// <summary>
    /// MailRequired takes priority over a missing first name; a profile with no first name yields
    /// New (its profile still has to be filled in).
    /// </summary>
    public async Task<Result<PhoneStatus, DomainError>> VerifyPin(string token80)
    {
        var getProfileResult = await _profileInteractor.GetProfile(token80);

        if (getProfileResult.IsFailure)
            return Result.Failure<PhoneStatus, DomainError>(getProfileResult.Error);

        var profile = getProfileResult.Value;

        // The comparison is exact and case-sensitive. A null UserStatus simply fails it and falls
        // through to the first-name check.
        if ("mail_req".Equals(profile.UserStatus))
            return PhoneStatus.MailRequired;

        return string.IsNullOrEmpty(getProfileResult.Value.FirstName)
            ? PhoneStatus.New
            : PhoneStatus.Registered;
    }

    public async Task<Result<Unit, DomainError>> BeginVerifyPhone(string phone, string token80, bool needHash)
        => await _personalCabinetService.BeginVerifyPhone(token80, phone, needHash);
    
    /// <summary>
    /// This differs from VerifyPhoneNumber only in calling LogIn after a successful verification.
    /// </summary>
    public async Task<Result<Unit, DomainError>> VerifyPhone(string phone, string pin)
    {
        var (_, isFailure, token, error) = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (isFailure)
            return Result.Failure<Unit, DomainError>(error);

        var verifyResult = await _personalCabinetService.VerifyPhone(token.Token, phone, pin);

        if (verifyResult.IsSuccess)
        {
            await _userContext.LogIn().ConfigureAwait(false);
        }

        return verifyResult;
    }

    /// <summary>
    /// Verifies the pin with the saved token but leaves the login state unchanged.
    /// </summary>
    public async Task<Result<Unit, DomainError>> VerifyPhoneNumber(string phone, string pin)
    {
        var (_, isFailure, token, error) = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (isFailure)
            return Result.Failure<Unit, DomainError>(error);

        return await _personalCabinetService.VerifyPhone(token.Token, phone, pin);
    }

    /// <summary>
    /// The sync result is ignored. A failed sync returns before the context is updated, so the
    /// previous profile stays in place.
    /// </summary>
    private async Task AfterLoggedIn()
    {
        await _profileInteractor.SyncProfile();
    }
}
