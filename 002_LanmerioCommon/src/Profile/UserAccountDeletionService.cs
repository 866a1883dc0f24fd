/*
 * Runs account deletion through the dynamic feedback service: deletion is filed as a feedback
 * request, and the user is then logged out. DeleteAccount loads the feedback state and categories,
 * then asks the user to confirm. It submits the request under the topic that matches an
 * environment-specific service ID and shows the returned case number. Finally it logs out of all
 * sessions and then the current one. The returned DeletionResult tells a user refusal apart from a
 * failure at any step.
 */
using Lanmerio.Common.Common;
using Lanmerio.Common.DynamicFeedback.Dto;
using Lanmerio.Common.DynamicFeedback.Responses;
using Lanmerio.Common.DynamicFeedback.Services;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Interactors;
using CSharpFunctionalExtensions;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.Profile;

public class UserAccountDeletionService : IUserAccountDeletionService
{
    private readonly Lanmerio.Common.DynamicFeedback.Services.DynamicFeedbackService _dynamicFeedbackService;
    private readonly Lanmerio.Common.PersonalCabinet.IUserContext _userContext;
    private readonly Lanmerio.Common.PersonalCabinet.Interactors.LogoutInteractor _logoutInteractor;
    private readonly Lanmerio.Common.Networking.IEnvironmentManager _environmentManager;
    private readonly Lanmerio.Common.Common.IInfoMessageService _infoMessageService;

    public UserAccountDeletionService(
        DynamicFeedbackService dynamicFeedbackService,
        IUserContext userContext,
        LogoutInteractor logoutInteractor,
        IEnvironmentManager environmentManager,
        IInfoMessageService infoMessageService)
    {
        _dynamicFeedbackService = dynamicFeedbackService;
        _userContext = userContext;
        _logoutInteractor = logoutInteractor;
        _environmentManager = environmentManager;
        _infoMessageService = infoMessageService;
    }
    
    public async Task<DeletionResult> DeleteAccount()
    {
        // Both lookups run before the user is asked, so a failing feedback service ends the flow
        // without showing the confirmation dialog.
        var isFeedbackActive = await _dynamicFeedbackService.IsFeedbackActive();
        var categoriesResult = await _dynamicFeedbackService.GetCategories();
        
        if (isFeedbackActive.IsFailure || categoriesResult.IsFailure)
        {
            return DeletionResult.Failure;
        }
        
        var isUserAgree = await AskUserAboutDeletion();
        
        if (!isUserAgree)
        {
            return DeletionResult.DeclinedByUser;
        }
        
        // Categories may be null here; the private overload treats null as an empty list.
        var feedbackCategories = categoriesResult.Value.Categories;
        var deleteAccountResult = await DeleteAccount(feedbackCategories);
        if (deleteAccountResult.IsFailure)
        {
            return DeletionResult.Failure;
        }
        
        // A missing case number appears as an empty string in the dialog.
        var caseNumber = deleteAccountResult.Value.CaseNumber ?? string.Empty;
        await ShowYourApplicationIsRegisteredDialog(caseNumber);
        
        // Logout runs only after the request was accepted. A Failure from this point on does not
        // mean that no deletion request was filed.
        var logoutResult = await LogoutEverywhere();
        if (logoutResult)
        {
            return DeletionResult.Success;
        }
        else
        {
            return DeletionResult.Failure;
        }
    }

    private async System.Threading.Tasks.Task<bool> AskUserAboutDeletion()
    {
        // The null-conditional access means a dialog that returns no button yields null, and null
        // counts as refusal.
        var buttonId = (await _infoMessageService.ShowDialogAsync(
            title: "Вы уверены, что хотите удалить аккаунт?",
            message: "После удаления ваши баллы АШАН сгорят, личный кабинет заблокируется, а история покупок станет недоступна. Аккаунт будет удален в течение 5 дней. Восстановление данных будет невозможно.",
            new AlertButton { Title = "Удалить", Action = () => { }, Type = ActionType.Positive },
            new AlertButton { Title = "Отменить", Action = () => { }, Type = ActionType.Destructive }
        ))?.Type;
        
        // Only the Positive (delete) button confirms. Cancelling or making no choice returns
        // false.
        return buttonId == ActionType.Positive;
    }

    private async System.Threading.Tasks.Task<Result<Lanmerio.Common.DynamicFeedback.Responses.FeedbackRespondResponse, Lanmerio.Common.Base.Errors.Domain.DomainError>> DeleteAccount(
        List<Lanmerio.Common.DynamicFeedback.Responses.FeedbackCategoryDto>? feedbackCategories)
    {
        if (feedbackCategories is null)
        {
            feedbackCategories = new List<DynamicFeedback.Responses.FeedbackCategoryDto>();
        }
        
        // The target topic is found by a service ID that differs between production and other
        // environments.
        var deleteServiceCrmId = _environmentManager.CurrentEnvironment == Environment.Production ? 
            "e888f4c1-70fe-403a-aa89-9e0f9d1b0c13" : 
            "5321d97c-7947-4d5a-8f92-b80c55019d8d";
        
        // Flattens the topics of all categories, treating null Topics as empty. It takes the Id of
        // the first topic whose ServiceCrmId, compared by its ToString text, equals the chosen ID.
        var serviceCrmId = feedbackCategories
            .SelectMany(category => category.Topics ?? new List<DynamicFeedback.Responses.FeedbackTopicDto>()) 
            .Where(topic => topic.ServiceCrmId.ToString() == deleteServiceCrmId)
            .FirstOrDefault()?.Id;
        
        // Without a matching topic the request cannot be routed, so an UnknownError failure is
        // returned without calling the service.
        if (serviceCrmId is null)
        {
            return Result.Failure<Lanmerio.Common.DynamicFeedback.Responses.FeedbackRespondResponse, DomainError>(
                new UnknownError()
            );
        }
            
        // Anonymous payload passed to Respond. It asks for a phone call, and its text carries the
        // profile phone and MagentoAccountId.
        var request = new
        {
            ServiceCrmId = serviceCrmId,
            IsPhoneCall = true,
            CustomerName = _userContext.Profile.FirstName,
            Phone = _userContext.Profile.Phone,
            Text = $"Прошу удалить мои персональные данные. Номер телефона {_userContext.Profile.Phone} {$"номер клиента в мобильном приложении {_userContext.Profile.MagentoAccountId}"}",
            ChannelSource = "ФОС МП",
            ClientAccountId = _userContext.Profile.ClientAccountId
        };

        return await _dynamicFeedbackService.Respond(request);
    }

    private async System.Threading.Tasks.Task ShowYourApplicationIsRegisteredDialog(string caseNumber)
    {
        await _infoMessageService.ShowDialogAsync(
            title: String.Empty,
            message: $"Ваше обращение {caseNumber} зафиксировано",
            new AlertButton
            {
                Title = "ОК", Action = () => { }, Type = ActionType.Positive
            }
        );
    }

    private async System.Threading.Tasks.Task<bool> LogoutEverywhere()
    {
        // Ends all sessions first. If that fails, the current session is not logged out and false
        // is returned.
        var logoutAllResult = await _logoutInteractor.Logout(fromAll: true);
        
        if(!logoutAllResult.IsSuccess)
            return false;
        
        // Then ends the current session. The method returns true only when both calls succeed.
        var logoutCurrentResult = await _logoutInteractor.Logout(fromAll: false);

        return logoutCurrentResult.IsSuccess;
    }
}
