/*
 * Fetches personal-cabinet access tokens at three levels (L10, L20, L80) from the API and stores
 * each one in persistence under a key built from its level. Each level has its own single-slot
 * semaphore, so callers of the same level run one at a time while different levels proceed in
 * parallel. Token10 reads the stored token first and asks the API only when none exists. Token20
 * always asks the API and falls back to the stored token on failure. The three L80 entry points
 * share one private helper that always requests and then saves. Stored tokens are removed on
 * logout or through ClearTokens.
 */
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.DTO;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.Cache;
using Polly;
using Polly.Timeout;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Common;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.PersonalCabinet;

public class TokenService : ITokenService
{
    private readonly IPersonalCabinetApi _api;
    private readonly IPersistence _persistence;

    /// <summary>
    /// Created with a count of 1, so each semaphore acts as a per-level async lock. A second
    /// concurrent Token10 caller waits here, then finds the token the first caller saved, instead
    /// of making a second request.
    /// </summary>
    private readonly SemaphoreSlim _semaphoreToken10 = new(1);
    private readonly SemaphoreSlim _semaphoreToken20 = new(1);
    private readonly SemaphoreSlim _semaphoreToken80 = new(1);
    private readonly IDeviceService _device;
    private readonly IEnvironmentManager _environmentManager;

    public TokenService(
        IPersonalCabinetApi api,
        IPersistence persistence,
        IUserContext userContext,
        IDeviceService device,
        IEnvironmentManager environmentManager)
    {
        _api = api;
        _persistence = persistence;
        _device = device;
        _environmentManager = environmentManager;
        
        // Clear tokens when logging out
        userContext.AfterLoggedOut += async () =>
        {
            // Removes the three level keys listed here. ClearTokens instead builds its key list
            // from the TokenLevel enum.
            await _persistence.Remove(new[]
            {
                TokenPersistenceKey(TokenLevel.L10),
                TokenPersistenceKey(TokenLevel.L20),
                TokenPersistenceKey(TokenLevel.L80)
            }).ConfigureAwait(false);
        };
    }

    public async Task<Result<TokenModel, DomainError>> Token10()
    {
        await _semaphoreToken10.WaitAsync().ConfigureAwait(false);
        try
        {
            var token = await SavedToken(TokenLevel.L10).ConfigureAwait(false);
            
            // If Token10 has been saved then just returns
            if (token is not null)
            {
                return token;
            }
            
            // The 15-second timeout uses Polly's default optimistic strategy, so it works only
            // through the token t passed to the API call. The outer token is
            // CancellationToken.None, so the timeout is the only source of cancellation.
            var tokenResult = await Polly.Policy.TimeoutAsync(TimeSpan.FromSeconds(15))
                .ExecuteAsync(t =>
                    _api.Token10(t)
                        .CatchErrors(), CancellationToken.None).ConfigureAwait(false);
            
            // A response with a null AccessToken becomes an ApiContractError. The second Map
            // lambda converts every error, including that one, through ToGetTokenError.
            var tokenFromApiResult = tokenResult
                .Ensure(dto => dto.AccessToken != null, new ApiContractError())
                .Map(dto => new TokenModel(dto.AccessToken!, TokenLevel.L10), err => err.ToGetTokenError());

            // Save the received Token10
            if (tokenFromApiResult.IsSuccess)
            {
                // Only a successful token is stored, so a failed request leaves nothing behind,
                // and the next call retries the API.
                await SaveToken(tokenFromApiResult.Value).ConfigureAwait(false);
            }

            return tokenFromApiResult;
        }
        finally
        {
            _semaphoreToken10.Release();
        }
    }

    public async Task<Result<TokenModel, DomainError>> Token20()
    {
        await _semaphoreToken20.WaitAsync().ConfigureAwait(false);
        try
        {
            // Production gets its own authorization root, and every other environment falls to the
            // default branch.
            var authorizationRoot = string.Empty;
            switch (_environmentManager.CurrentEnvironment)
            {
                case Environment.Production:
                    authorizationRoot = "<production-authorization-root>";
                    break;
                default:
                    authorizationRoot = "<demo-authorization-root>";
                    break;
            }

            // The API call receives default rather than t, so only the pessimistic strategy can
            // end it after 10 seconds by abandoning the await. Unlike the other calls, CatchErrors
            // wraps the whole policy execution.
            var tokensResult = await Polly.Policy.TimeoutAsync(TimeSpan.FromSeconds(10), TimeoutStrategy.Pessimistic)
                .ExecuteAsync(async t =>
                        await _api.Token20(authorizationRoot, "checkmail_user", default).ConfigureAwait(false)
                    , CancellationToken.None).CatchErrors()
                .ConfigureAwait(false);

            var tokenFromApiResult = tokensResult
                .Ensure(dto => dto.AccessToken != null, new ApiContractError())
                .Map(dto => new TokenModel(dto.AccessToken!, TokenLevel.L20), err => err.ToGetTokenError());

            // Save the received Token20
            if (tokenFromApiResult.IsSuccess)
            {
                await SaveToken(tokenFromApiResult.Value).ConfigureAwait(false);
            }
            else
            {
                // Use the saved Token20, if any
                var token = await SavedToken(TokenLevel.L20).ConfigureAwait(false);
                // The stored token is returned as a success when the fresh request fails, so
                // callers cannot tell it apart from a new token. With nothing stored, the API
                // error is returned.
                if (token is not null)
                {
                    return token;
                }
            }

            return tokenFromApiResult;
        }
        finally
        {
            _semaphoreToken20.Release();
        }
    }

    public async Task<Result<TokenModel, DomainError>> SavedToken80()
    {
        var tokenModel = await SavedToken(TokenLevel.L80).ConfigureAwait(false);
        // On failure the `tokenModel!` value is never used. The cast to DomainError makes the
        // error type match the method's return type.
        return Result.SuccessIf(tokenModel != null, tokenModel!, new MissingToken80Error() as DomainError);
    }

    public Task<Result<TokenModel, DomainError>> Token80ByPhone(string phone, string pin)
    {
        // _device.Udid is read when the helper invokes the delegate, which happens inside the L80
        // lock.
        return Token80(t => _api.Token80(phone, pin, _device.Udid, t));
    }

    public Task<Result<TokenModel, DomainError>> Token80ByEmail(string email, string password)
    {
        return Token80(t => _api.Token80ByEmail(email, password, _device.Udid, t));
    }

    public Task<Result<TokenModel, DomainError>> BindPhoneToEmail(string phoneToken80, string email, string password)
    {
        return Token80(t => _api.BindPhoneToEmail(phoneToken80, email, password, _device.Udid, t));
    }
        
    /// <summary>
    /// No stored token is checked here. Every call goes to the API, and a successful result
    /// overwrites the stored L80 token. All three L80 entry points share one semaphore.
    /// </summary>
    private async Task<Result<TokenModel, DomainError>> Token80(Func<CancellationToken, Task<TokenDto>> requestFactory)
    {
        await _semaphoreToken80.WaitAsync().ConfigureAwait(false);
        
        try
        {
            var token80Result = await Polly.Policy.TimeoutAsync(TimeSpan.FromSeconds(15))
                .ExecuteAsync(t =>
                    requestFactory(t).CatchErrors(), CancellationToken.None).ConfigureAwait(false);

            var apiResult = token80Result
                .Ensure(dto => dto.AccessToken != null, new ApiContractError())
                .Map(dto => new TokenModel(dto.AccessToken!, TokenLevel.L80), err => err.ToGetTokenError());

            // Save the token
            if (apiResult.IsSuccess)
            {
                await SaveToken(apiResult.Value).ConfigureAwait(false);
            }
            
            return apiResult;
        }
        finally
        {
            _semaphoreToken80.Release();
        }
    }

    private async Task<Result<bool, DomainError>> ValidateToken(string token)
    {
        var validateResult =  await Polly.Policy.TimeoutAsync(TimeSpan.FromSeconds(15))
            .ExecuteAsync(t =>
                _api.ValidateToken(token, t).CatchErrors(), CancellationToken.None).ConfigureAwait(false);

        // Turns the response's Validate flag into a bool result and maps errors through
        // ToValidateTokenError.
        return validateResult
            .Map(dto => dto.Validate, err => err.ToValidateTokenError());
    }

    private Task<TokenModel?> SavedToken(TokenLevel tokenLevel)
    {
        // Callers treat a null result as "no stored token for this level".
        return _persistence.TryGet<TokenModel?>(TokenPersistenceKey(tokenLevel));
    }
    
    public Task SaveToken(TokenModel tokenModel)
    {
        return _persistence.Save(TokenPersistenceKey(tokenModel.TokenLevel), tokenModel);
    }
    
    private static string TokenPersistenceKey(TokenLevel tokenLevel)
    {
        // For example, TokenLevel.L20 gives the key "PersonalCabinetToken_L20", the same key that
        // SaveToken writes and SavedToken reads.
        return $"PersonalCabinetToken_{tokenLevel.ToString()}";
    }
    
    /// <summary>
    /// Keys come from every TokenLevel enum value, so any level added to the enum is cleared too.
    /// </summary>
    public async Task ClearTokens()
    {
        // Clear current tokens
        await _persistence.Remove(Enum.GetValues(typeof(TokenLevel)).Cast<TokenLevel>().Select(TokenPersistenceKey)
            .ToArray());
    }
}
