/*
 * Reads and changes the signed-in user's profile through the personal-cabinet service, mostly
 * using the saved token, and mirrors successful results into the shared user context. Fetching a
 * profile also asks the loyalty manager to update the social status. Updating and syncing go
 * through UpdateProfileWithNotify instead. CreateNewProfile stores the token returned for the new
 * account as an L80 token and replaces the context's profile with the new one.
 */
using System.Reactive;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Errors;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.PersonalCabinet.Interactors;

public class ProfileInteractor
{
    private readonly ITokenService _tokenService;
    private readonly IUserContext _userContext;
    private readonly IPersonalCabinetService _personalCabinetService;
    private readonly ILoyaltyManager _loyaltyManager;
    
    public ProfileInteractor(ITokenService tokenService, IUserContext userContext, IPersonalCabinetService personalCabinetService, ILoyaltyManager loyaltyManager)
    {
        _tokenService = tokenService;
        _userContext = userContext;
        _personalCabinetService = personalCabinetService;
        _loyaltyManager = loyaltyManager;
    }

    /// <summary>
    /// Получает информацию о профиле.
    /// </summary>
    public async Task<Result<ProfileModel, DomainError>> GetProfile(string token80)
    {
        var serviceResult = await _personalCabinetService.GetProfile(token80);
        if (serviceResult.IsSuccess)
        {
            _userContext.Profile = serviceResult.Value;
            // This runs only after the profile is stored, and whatever it returns is ignored.
            await _loyaltyManager.UpdateSocialStatus(updateProfile: false);
        }
        return serviceResult;
    }

    /// <summary>
    /// Получает информацию о профиле.
    /// </summary>
    public async Task<Result<ProfileModel, DomainError>> GetProfile()
    {
        var token = await _tokenService.SavedToken80();
        if (token.IsFailure)
            return Result.Failure<ProfileModel, DomainError>(token.Error);
        
        var serviceResult = await _personalCabinetService.GetProfile((string)token.Value);
        if (serviceResult.IsSuccess)
        {
            _userContext.Profile = serviceResult.Value;
            await _loyaltyManager.UpdateSocialStatus(updateProfile: false);
        }
        return serviceResult;
    }
    
    public async Task<Result<SubscriptionsListModel, DomainError>> GetSubscriptionTypes()
    {
        var token = await _tokenService.SavedToken80();
        if (token.IsFailure)
            return Result.Failure<SubscriptionsListModel, DomainError>(token.Error);

        return await _personalCabinetService.GetSubscriptionTypes((string)token.Value);
    }
    
    public async Task<Result<ProfileModel, DomainError>> UpdateProfile(ProfileModel profileModel)
    {
        var token = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (token.IsFailure)
            return Result.Failure<ProfileModel, DomainError>(token.Error);
        
        var serviceResult = await _personalCabinetService.UpdateProfile(profileModel, token.Value.Token);
        if (serviceResult.IsSuccess)
        {
            // The context receives the submitted model rather than the value the service returned,
            // so any server-side changes reach the context only through a later fetch or sync.
            _userContext.UpdateProfileWithNotify(profileModel, false);
        }
        
        return serviceResult;
    }

    public async Task<Result<ProfileWithTokenModel, DomainError>> CreateNewProfile()
    {
        var token = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (token.IsFailure)
            return Result.Failure<ProfileWithTokenModel, DomainError>(token.Error);
        
        // A profile must already be in the context, because it is the data sent to create the
        // account. Without one, the call fails with UnknownError after the token has been read.
        if (_userContext.Profile == null)
            return Result.Failure<ProfileWithTokenModel, DomainError>(new UnknownError());
            
        var result = await _personalCabinetService.CreateNewAccount(_userContext.Profile, token.Value.Token);
        if (result.IsSuccess)
        {
            // сохраняем 80 токен из запроса на создание профиля
            await _tokenService.SaveToken(new TokenModel(result.Value.Token, TokenLevel.L80)).ConfigureAwait(false);
            // передать новый профиль в UserContext
            _userContext.Profile = result.Value;
            
            return Result.Success<ProfileWithTokenModel, DomainError>(result.Value);
        }
        else
        {
            return Result.Failure<ProfileWithTokenModel, DomainError>(result.Error);
        }
    }

    public async Task<Result<ProfileModel, DomainError>> MergeAndUpdateNewEmptyAndFilledProfile(ProfileModel filledProfileModel, ProfileModel emptyProfileWithTokenModel)
    {
        // CopyFilled takes the empty profile first and the filled one second. The merged model
        // then goes through UpdateProfile, so on success it also lands in the user context.
        var updatedProfile = ProfileModel.CopyFilled(emptyProfileWithTokenModel, filledProfileModel);

        var result = await UpdateProfile(updatedProfile);

        return result.IsSuccess
            ? Result.Success<ProfileModel, DomainError>(result.Value)
            : Result.Failure<ProfileModel, DomainError>(result.Error);
    }

    public async Task<Result<bool, DomainError>> PasswordExists()
    {
        var (_, isFailure, token, error) = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (isFailure)
            return Result.Failure<bool, DomainError>(error);

        return await _personalCabinetService.PasswordExists(token.Token);
    }

    public async Task<Result<Unit, DomainError>> ChangePassword(string oldPassword, string newPassword)
    {
        var token = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (token.IsFailure)
            return Result.Failure<Unit, DomainError>(token.Error);

        return await _personalCabinetService.ChangePassword(token.Value.Token, oldPassword, newPassword);
    }

    public async Task<Result<Unit, DomainError>> SetFirstPassword(string password)
    {
        var token = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (token.IsFailure)
            return Result.Failure<Unit, DomainError>(token.Error);

        // A first password is set through the change-password call, with an empty string as the
        // old password.
        return await _personalCabinetService.ChangePassword(token.Value.Token, string.Empty, password);
    }

    public async Task<Result<Unit, DomainError>> RecoverPassword(string email)
    {
        var recoverResult = await _personalCabinetService
            .RecoverPassword(email);
        // Only an error with a null or empty message gets the fixed text, so messages from the
        // service are kept. The error object is changed in place.
        if (recoverResult.IsFailure && string.IsNullOrEmpty(recoverResult.Error.Message))
        {
            recoverResult.Error.Message = "Ошибка при отправке запроса на восстановление пароля.";
        }
        return recoverResult;
    }
    
    /// <summary>
    /// Unlike GetProfile, this does not call the loyalty manager, and it updates the context
    /// through UpdateProfileWithNotify.
    /// </summary>
    public async Task<Result<Unit, DomainError>> SyncProfile()
    {
        var token = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (token.IsFailure)
            return Result.Failure<Unit, DomainError>(token.Error);
        
        var profileResult = await _personalCabinetService.GetProfile((string)token.Value).ConfigureAwait(false);
        if (profileResult.IsFailure)
            return Result.Failure<Unit, DomainError>(profileResult.Error);

        var profile = profileResult.Value;
        // The fetched profile replaces the one in the context, so the confirmed social status is
        // carried over from the current profile. For example, a current value of true stays true,
        // and when there is no current profile it becomes false.
        profile.IsConfirmedSocialStatus = _userContext.Profile?.IsConfirmedSocialStatus ?? false;
        
        _userContext.UpdateProfileWithNotify(profile, false);

        return Result.Success<Unit, DomainError>(Unit.Default);
    }

    /// <summary>
    /// Проверяет действует ли текущая авторизация.
    /// </summary>
    public async Task<Result<bool, DomainError>> CheckIfProfileIsDeleted()
    {
        var token = await _tokenService.SavedToken80().ConfigureAwait(false);
        // Without a saved token the method returns success with true and makes no request.
        if (token.IsFailure)
            return Result.Success<bool, DomainError>(true);
        
        var profileResult = await _personalCabinetService.GetProfile((string)token.Value).ConfigureAwait(false);
        if (profileResult.IsFailure)
            return Result.Failure<bool, DomainError>(profileResult.Error);
     
        var profile = profileResult.Value;
        var profileId = profile.Phone;
        var profileMagentoId = profile.MagentoAccountId.ToString();
        
        // Returns true only when the phone string equals the string form of the account id read
        // just above. For example, phone "123" and an id whose string form is "123" give true.
        return Result.Success<bool, DomainError>(profileId == profileMagentoId);
    }
}
