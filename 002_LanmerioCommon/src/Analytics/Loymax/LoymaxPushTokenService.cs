/*
 * Registers the device push token with the loyalty service for logged-in users who subscribe to
 * mobile push, and reports clicks on push messages. Each login runs SetPushToken, which picks a
 * loyalty id and then either registers the user once through RegisterUserInLoymax or fetches an
 * access token and registers the device directly. GetLoymaxToken serves every path and keeps the
 * access token in secure cache for 55 minutes. Logout deletes that token and clears the persisted
 * registered flag. OnPushClicked stores the message id and sends an open event in the background.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Analytics.Loymax.DTO.Request;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Analytics.Loymax;

public class LoymaxPushTokenService
{
    /// <summary>
    /// nameof gives the constant's own name, so the key is "LoymaxTokenCacheKey_0"; changing the
    /// suffix leaves earlier cached tokens unread.
    /// </summary>
    private const string LoymaxTokenCacheKey = nameof(LoymaxTokenCacheKey) + "_0";

    private readonly LoymaxService _loymaxService;
    private readonly LastPushTokenContainer _lastPushTokenContainer;
    private readonly IDeviceService _deviceService;
    private readonly IUserContext _userContext;
    private readonly IEnvironmentManager _environmentManager;
    private readonly ICache _cache;
    /// <summary>
    /// Kept only in memory. SetPushToken uses it when the profile has no loyalty id yet.
    /// </summary>
    private int? _loyaltyIdFromEnrollment;

    /// <summary>
    /// The environment is checked on every read, so both credentials follow the current
    /// environment.
    /// </summary>
    private string LoymaxUsername =>
        _environmentManager.CurrentEnvironment == EnvironmentType.Uat
            ? "mobile_uat@loyalty.example"
            : "mobile_prod@loyalty.example";

    private string LoymaxPassword =>
        _environmentManager.CurrentEnvironment == EnvironmentType.Uat
            ? "<UAT_PASSWORD>"
            : "<PROD_PASSWORD>";

    /// <summary>
    /// Stored in preferences, so it survives restarts; a missing value reads as false. It becomes
    /// true only after a successful registration and is reset on logout.
    /// </summary>
    private bool UserRegistered
    {
        get => PreferencesEx.GetBool(nameof(UserRegistered)).GetValueOrDefault();
        set => PreferencesEx.SetBool(nameof(UserRegistered), value);
    }

    private string FirebaseMessageIdCacheKey = "FirebaseMessageIdCacheKey";

    public LoymaxPushTokenService(
        LastPushTokenContainer lastPushTokenContainer,
        IDeviceService deviceService,
        LoymaxService loymaxService,
        IUserContext userContext,
        IEnvironmentManager environmentManager,
        ICache cache)
    {
        _loymaxService = loymaxService;
        _userContext = userContext;
        _lastPushTokenContainer = lastPushTokenContainer;
        _deviceService = deviceService;
        _environmentManager = environmentManager;
        _cache = cache;

        // Clearing the token and the flag means the next user to log in fetches a new token and
        // registers again.
        _userContext.AfterLoggedOut += () =>
        {
            _cache.DeleteSecure(LoymaxTokenCacheKey);
            UserRegistered = false;
            return Task.CompletedTask;
        };

        _userContext.AfterLoggedIn += () => SetPushToken();
    }
    
    /// <summary>
    /// The id is remembered only when enrollment succeeded and the user opted in; otherwise any
    /// earlier value is kept.
    /// </summary>
    public void SaveLoyaltyIdFromEnrollment(Result<LoyaltyEnrollmentModel, DomainError> enrollResult,
        bool wantToReceiveSuggestions)
    {
        if (enrollResult.IsSuccess && wantToReceiveSuggestions)
        {
            _loyaltyIdFromEnrollment = enrollResult.Value.LoyaltyId;
        }
    }

    public void RegisterUserInLoymaxOnSubscriptionChange()
    {
        var profile = _userContext.Profile;
        // A null loyalty id becomes 0. A non-numeric string makes Convert.ToInt32 throw
        // FormatException here, before the background task starts.
        var loyaltyId = Convert.ToInt32(profile.LoyaltyId ?? "0");
        RegisterUserInLoymax(profile, loyaltyId)
            .SafeFireAndForget();
    }

    public async Task SetPushToken()
    {
        var profile = _userContext.Profile;
        int loyaltyId;
        // The profile id takes precedence over the enrollment id; with neither, nothing is sent.
        if (profile.LoyaltyId == null || string.IsNullOrWhiteSpace(profile.LoyaltyId))
        {
            if (_loyaltyIdFromEnrollment.HasValue)
            {
                loyaltyId = _loyaltyIdFromEnrollment.Value;
            }
            else
            {
                return;
            }
        }
        else
        {
            loyaltyId = Convert.ToInt32(profile.LoyaltyId);
        }

        // Continues only if the profile has a subscription whose communication type title is
        // "mobile_push".
        if (profile.Subscribes.Any(x => x.CommunicationType.Title == "mobile_push"))
        {
            if (!UserRegistered)
            {
                // A successful registration has already registered the device, so the method
                // returns. On failure it goes on, asks for a token again and tries the device
                // registration once more.
                var registerUserResult = await RegisterUserInLoymax(profile, loyaltyId);
                if (registerUserResult.IsSuccess)
                {
                    return;
                }
            }

            var tokenResult = await GetLoymaxToken();
            if (tokenResult.IsFailure)
            {
                return;
            }

            // The result is not checked, so UserRegistered keeps its current value here.
            await RegisterDevice(tokenResult.Value, loyaltyId);
        }
    }

    public void OnPushClicked(string firebaseMessageId)
    {
        // Stored before sending so SendPushClickedEventIfNeeded can read it. It stays stored if
        // there is no loyalty id or no access token.
        PreferencesEx.Set(FirebaseMessageIdCacheKey, firebaseMessageId); 
        SendPushClickedEventIfNeeded().SafeFireAndForget();
    }

    private async Task SendPushClickedEventIfNeeded()
    {
        var loyaltyId = _userContext.Profile?.LoyaltyId ?? string.Empty;
        if (string.IsNullOrWhiteSpace(loyaltyId)) return;
        var pushClickToken = PreferencesEx.Get<string>(FirebaseMessageIdCacheKey, (string) null);
        if (string.IsNullOrWhiteSpace(pushClickToken)) return;

        var body = new
        {
            data = new[]
            {
                new
                {
                    action = "open",
                    communication_id = pushClickToken,
                    contact_id = loyaltyId
                },
            }
        };

        var loymaxToken = await GetLoymaxToken();
        if (loymaxToken.IsFailure) return;

        await _loymaxService.CommunicationEvents(body, loymaxToken.Value);
        // Cleared once the events call completes, whatever its result.
        PreferencesEx.Set(FirebaseMessageIdCacheKey, string.Empty);
    }

    private async Task<Result<Unit, DomainError>> RegisterUserInLoymax(ProfileModel profile, int loyaltyId)
    {
        var loymaxTokenResult = await GetLoymaxToken();

        if (loymaxTokenResult.IsFailure)
        {
            return Result.Failure<Unit, DomainError>(loymaxTokenResult.Error);
        }

        var result = await RegisterDevice(loymaxTokenResult.Value, loyaltyId);
        if (result.IsSuccess)
        {
            UserRegistered = true;
        }

        return result;
    }

    private async Task<Result<string, DomainError>> GetLoymaxToken()
    {
        // Any non-null cached string is returned without contacting the server.
        var cachedToken = await _cache.TryGetSecure<string>(LoymaxTokenCacheKey);
        if (cachedToken != null)
        {
            return Result.Success<string, DomainError>(cachedToken);
        }

        var result = await _loymaxService.Token(LoymaxUsername, LoymaxPassword);
        if (result.IsSuccess && result.Value?.Data?.Attributes?.AccessToken != null)
        {
            var loymaxToken = result.Value.Data.Attributes.AccessToken;
            if (!string.IsNullOrEmpty(loymaxToken))
            {
                // The token is cached for 55 minutes, after which the next call requests a new
                // one.
                await _cache.SaveSecure(LoymaxTokenCacheKey, loymaxToken, TimeSpan.FromMinutes(55));
                return Result.Success<string, DomainError>(loymaxToken);
            }
        }
        
        // A request failure passes on its own error; a successful response with an empty or
        // missing token gives NoDataError.
        return Result.Failure<string, DomainError>(result.IsFailure ? result.Error : new NoDataError());
    }

    private async Task<Result<Unit, DomainError>> RegisterDevice(string token, int loyaltyId)
    {
        // With no saved push token, registration fails with NoDataError and nothing is sent.
        var tokenFcm = await _lastPushTokenContainer.GetSavedToken();
        if (string.IsNullOrWhiteSpace(tokenFcm))
        {
            return Result.Failure<Unit, DomainError>(new NoDataError());
        }

        // Android and iOS give "gms" and Huawei gives "hms". The checks run in order, so Huawei
        // wins if several flags are true; if none is true, the provider stays empty.
        var provider = string.Empty;
        if (_deviceService.IsAndroid)
        {
            provider = "gms";
        }

        if (_deviceService.IsiOS)
        {
            provider = "gms";
        }

        if (_deviceService.IsHuawei)
        {
            provider = "hms";
        }

        var body = new
        {
            data = new
            {
                attributes = new
                {
                    token = tokenFcm,
                    token_type = "push",
                    token_owner = provider,
                    contact_id = loyaltyId.ToString()
                }
            }
        };

        return await _loymaxService.Contacts(body, token);
    }
}
