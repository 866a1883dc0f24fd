/*
 * Wraps the personal-cabinet HTTP API in domain results: every method sends one request through
 * the request executor, awaits the reply, then converts a successful DTO into a domain model (or
 * `Unit` when nothing is returned) and a failure into a `DomainError`. Most operations have their
 * own error-conversion extension, so server failures become error types for that operation, while
 * the rest use the shared base conversion. The service holds no state between calls beyond the two
 * injected collaborators, so methods can be called in any order.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.DTO;
using CSharpFunctionalExtensions;
using System.Reactive;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.PersonalCabinet.Errors;

namespace Lanmerio.Common.PersonalCabinet;

public class PersonalCabinetService : IPersonalCabinetService
{
    /// <summary>
    /// Generated API client whose calls return DTOs; the service never calls it directly, only
    /// inside lambdas handed to `_requestExecutor`.
    /// </summary>
    private readonly IPersonalCabinetApi _api;
    private readonly IRequestExecutor _requestExecutor;

    public PersonalCabinetService(IPersonalCabinetApi api , IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
    }

    public async Task<Result<int, DomainError>> CheckPhone(string token20 , string phone , string deviceid, bool needHash)
    {
        // The executor runs the lambda and captures any transport or status failure as the error
        // side of the result; `ConfigureAwait(false)` lets the continuation resume without the
        // caller's synchronization context.
        var apiResult = await _requestExecutor.Execute(t => _api.CheckPhone(token20 , phone, deviceid , needHash, t))
            .ConfigureAwait(false);
        return apiResult
            .Map(dto => dto.Result, err => err.ToBaseDomainError());
    }

    public async Task<Result<ProfileModel, DomainError>> GetProfile (string token80)
    {
        var apiResult = await _requestExecutor.Execute(t => _api.GetProfile(token80, t))
            .ConfigureAwait(false);
        // The null check runs before Map, so ToProfileModel never sees a null reply. A missing
        // body becomes an ApiContractError and goes through the same error mapping; a token the
        // server refuses (401) is an expired session.
        return apiResult.
            Ensure(p=> p is not null , new ApiContractError())
            .Map(dto => dto.ToProfileModel(), err => err is UnsuccessfulStatusCodeError { StatusCode: System.Net.HttpStatusCode.Unauthorized } ? new SessionExpiredError() : err.ToBaseDomainError());
    }
    
    public async Task<Result<SubscriptionsListModel, DomainError>> GetSubscriptionTypes (string token80)
    {
        var apiResult = await _requestExecutor.Execute(t => _api.GetSubscriptions(token80, t))
            .ConfigureAwait(false);
        // Same null guard as `GetProfile`, but an unauthorized status here falls through to the
        // base error mapping rather than becoming `SessionExpiredError`.
        return apiResult
            .Ensure(p=> p is not null , new ApiContractError())
            .Map(dto => dto.ToSubscriptionModel(), err => err.ToBaseDomainError());
    }

    public async Task<Result<ProfileModel, DomainError>> UpdateProfile(ProfileModel profileModel, string token80)
    {
        // The domain model is converted to a DTO inside the lambda, so the conversion happens when
        // the executor runs the request.
        var apiResult = await _requestExecutor.Execute(t => _api.UpdateProfile(profileModel.ToProfileDto(), token80, t))
            .ConfigureAwait(false);
        // Failures go through the update-specific mapping, so profile-update errors can be told
        // apart from generic ones.
        return apiResult.Map(dto => dto.ToProfileModel(), err => err.ToUpdateProfileError());
    }
    
    public async Task<Result<ProfileWithTokenModel, DomainError>> CreateNewAccount(ProfileModel profileModel, string token80)
    {
        var apiResult = await _requestExecutor.Execute(t => _api.CreateNewAccount(profileModel.ToProfileDto(), token80, t))
            .ConfigureAwait(false);
        // Success returns the profile together with a token, built from the same reply DTO.
        return apiResult.Map(dto => dto.ToProfileWithTokenModel(), err => err.ToBaseDomainError());
    }

    public async Task<Result<Unit, DomainError>> CheckAccount(string token , string email, string password)
    {
        // Email and password travel in a request body DTO, not as separate arguments like the
        // token.
        var dto = new CheckAccountRequestDto { Email = email, Password = password};
        var apiResult = await _requestExecutor.Execute(t =>_api.CheckAccount(token, dto, t))
            .ConfigureAwait(false);
        // `Unit.Default` marks success without a payload; the reply body is discarded.
        return apiResult.Map(dto => Unit.Default, err=>err.ToCheckAccountError());
    }
    
    public async Task<Result<Unit, DomainError>> BeginVerifyPhone(string token80, string phone , bool needHash)
    {
        var apiResult = await _requestExecutor.Execute(t => _api.BeginVerifyPhone(token80, phone, needHash,  t))
            .ConfigureAwait(false);
        return apiResult.Map(dto => Unit.Default, err => err.ToBeginVerifyPhoneError());
    }
    
    public async Task<Result<Unit, DomainError>> VerifyPhone(string token80, string phone, string pin)
    {
        var apiResult = await _requestExecutor.Execute(t => _api.VerifyPhone(token80, phone, pin, t))
            .ConfigureAwait(false);
        return apiResult.Map(dto => Unit.Default, err => err.ToVerifyPhoneError());
    }
    
    /// <summary>
    /// The device details default to empty strings, so callers may omit them.
    /// </summary>
    public async Task<Result<Unit, DomainError>> Logout(string token80, bool forAll, string osType = "", string mobileType = "", string resolution = "")
    {
        var apiResult = await _requestExecutor.Execute(_ => _api.Logout(token80, forAll, osType, mobileType, resolution))
            .ConfigureAwait(false);
        return apiResult.Map(dto => Unit.Default, err => err.ToBaseDomainError());
    }
    
    public async Task<Result<bool, DomainError>> PasswordExists(string token80)
    {
        var apiResult = await _requestExecutor.Execute(_ => _api.PasswordExists(token80))
            .ConfigureAwait(false);
        // Only the `IsExists` flag of the reply is returned.
        return apiResult.Map(dto => dto.IsExists, err => err.ToBaseDomainError());
    }
    
    public async Task<Result<Unit, DomainError>> RecoverPassword (string email)
    {
        // No token is sent: recovery is keyed by email alone.
        var apiResult = await _requestExecutor.Execute(_ => _api.RecoverPassword(email))
            .ConfigureAwait(false);
        return apiResult.Map(dto => Unit.Default, err => err.ToRecoverPasswordError());
    }
    
    public async Task<Result<Unit, DomainError>> ChangePassword (string token80, string oldPassword , string newPassword)
    {
        var apiResult = await _requestExecutor.Execute(t => _api.ChangePassword(token80, oldPassword, newPassword))
            .ConfigureAwait(false);
        // Failures go through the change-password mapping.
        return apiResult.Map(dto => Unit.Default, err => err.ToChangePasswordError());
    }
}
