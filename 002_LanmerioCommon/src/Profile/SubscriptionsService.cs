/*
 * Keeps the list of available subscription channels and one row view model per channel, rebuilt by
 * SetSubscriptions. Other methods read those lists to update the e-receipt and polls settings.
 * Updates change the shared profile object from IUserContext in place, then save it through
 * ProfileInteractor. On failure they show a snackbar. After a successful save they send a
 * fire-and-forget profile-edit event to the analytics SDK. The e-receipt path first asks for an
 * e-mail address when the profile has none.
 */
using System;
using System.Linq;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Common;
using System.Collections.Generic;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Interactors;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Profile;

public class SubscriptionsService
{
    private readonly IUserContext _userContext;
    private readonly ProfileInteractor _profileInteractor;
    private readonly IInfoMessageService _messageService;
    private readonly SubscriptionUpdateUseCase _subscriptionUpdateUseCase;
    private readonly List<SubscriptionCommunicationModel> _availableSubscriptionModels = [];
    private readonly List<SubscriptionItemViewModel> _subscriptionsViewModels = [];

    public SubscriptionsService(
        IUserContext userContext,
        ProfileInteractor profileInteractor,
        IInfoMessageService messageService,
        SubscriptionUpdateUseCase subscriptionUpdateUseCase
        )
    {
        _userContext = userContext;
        _profileInteractor = profileInteractor;
        _messageService = messageService;
        _subscriptionUpdateUseCase = subscriptionUpdateUseCase;
    }

    /// <summary>
    /// Replaces both lists on each call. The rows come from the passed model, not from the stored
    /// list.
    /// </summary>
    public void SetSubscriptions(SubscriptionsListModel subscriptionListModel)
    {
        _availableSubscriptionModels.Clear();
        _availableSubscriptionModels.AddRange(subscriptionListModel.SubscriptionCommTypes);

        var viewModels = subscriptionListModel.SubscriptionCommTypes.Select(commType =>
        {
            // Every row uses the type with Id 1. If none is supplied, a default with Id 1 is
            // created for each channel.
            var type = subscriptionListModel.SubscriptionTypes.FirstOrDefault(type => type.Id == 1)
                       ?? new SubscriptionTypeModel { Id = 1, Title = "Общая" };

            return new SubscriptionItemViewModel(
                commType,
                type,
                _userContext.Profile?.Subscribes.Any(sub =>
                    sub.CommunicationType.Id == commType.Id && sub.EndDate is null) ?? false
            );
        });
        
        _subscriptionsViewModels.Clear();
        // The Select is deferred, so the row models are built here, after Clear.
        _subscriptionsViewModels.AddRange(viewModels);
    }

    /// <summary>
    /// Returns the live list, so callers see later SetSubscriptions changes.
    /// </summary>
    public IEnumerable<SubscriptionCommunicationModel> GetSubscriptionsModels() => _availableSubscriptionModels;
    
    public IEnumerable<SubscriptionItemViewModel> GetSubscriptionsViewModels() => _subscriptionsViewModels;

    public bool IsAvailable(string subscriptionTitle) =>
        _availableSubscriptionModels.Any(x => x.Title == subscriptionTitle);
    
    public async Task<bool> UpdateEReceiptSubscription(bool enabled, Action onEmailUpdated)
    {
        // Asks for an e-mail first. Cancel or invalid input returns false before EReceiptEnabled
        // is touched.
        if (_userContext.Profile.HasEmail == false)
        {
            var hasEmail = await AskForEmail();

            if (hasEmail == false)
            {
                return false;
            }
            
            // Runs only after the address was saved, so callers can refresh dependent UI.
            onEmailUpdated();
        }
        
        var profile = _userContext.Profile;
        profile.EReceiptEnabled = enabled;

        // Only the success flag and the error are used from the deconstructed result.
        var (isSuccess, _, _, error) = await _profileInteractor.UpdateProfile(profile);

        if (!isSuccess)
        {
            _messageService.ShowSnackbar(error.Message, SnackbarImage.Error);
            return false;
        }
        
        // Sent without awaiting; the method's result does not depend on it.
        AppAnalytics.MindboxSdk.CustomerEditProfileAsync(profile, _availableSubscriptionModels).SafeFireAndForget();

        return true;
    }

    public async Task<bool> UpdatePollsSubscription(bool enabled)
    {
        // Rows are matched by raw channel title. If SetSubscriptions has not supplied email_polls,
        // this returns false without a call.
        var subscription = _subscriptionsViewModels.FirstOrDefault(x => x.CommType.Title == "email_polls");

        if (subscription is null)
            return false;
        
        var result = await _subscriptionUpdateUseCase.UpdateSubscription(
            subscription,
            _availableSubscriptionModels,
            enabled
        );

        return result.IsSuccess;
    }
    
    private async Task<bool> AskForEmail()
    {
        var (button, email) = await _messageService.ShowTextFieldAlertAsync(
            "Укажите ваш e-mail",
            "Электронные чеки будут приходить на указанный адрес почты",
            new[]
            {
                new AlertButton
                {
                    Title = "Отмена",
                    Type = ActionType.Negative
                },
                new AlertButton
                {
                    Title = "Сохранить",
                    Type = ActionType.Positive
                },
            }
        );

        // A null button or any non-positive button counts as cancel.
        if (button?.Type != ActionType.Positive)
            return false;

        var getEmailSuccess = false;

        // An empty or invalid address shows an error snackbar and returns false without saving.
        if (!string.IsNullOrEmpty(email) && AuthValidationHelper.IsValidEmail(email))
        {
            getEmailSuccess = await UpdateEmail(email);
        }
        else
        {
            _messageService.ShowSnackbar("E-mail введен некорректно", SnackbarImage.Error); 
        }

        return getEmailSuccess;
    }

    private async Task<bool> UpdateEmail(string newEmail)
    {
        var profile = _userContext.Profile;
        // Sets the address on the shared profile before saving, so other readers see it right
        // away.
        profile.Email = newEmail;
        var (isUpdateProfileSuccess, _, _, updateError) = await _profileInteractor.UpdateProfile(profile);

        if (!isUpdateProfileSuccess)
        {
            _messageService.ShowSnackbar(updateError.Message, SnackbarImage.Error);
            // On failure the address on the shared profile is cleared.
            profile.Email = string.Empty;
            return false;
        }
        
        AppAnalytics.MindboxSdk.CustomerEditProfileAsync(profile, _availableSubscriptionModels).SafeFireAndForget();
        
        return true;
    }
}
