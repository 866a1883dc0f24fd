/*
 * Offers a user who is registering or reattaching a loyalty card the choice between adding an
 * existing plastic card and creating a virtual one, then picks the next screen from the reattach
 * type in the SignUpViewModel parameter. The plastic path either opens the plastic reattach screen
 * for BlockAndReatach or goes to sign-up; the virtual path may first block and reissue the card
 * through the card manager, then shows the success screen or goes to sign-up. Before sign-up, an
 * existing user with a name and birthday is asked to check the date of birth. The shared parameter
 * is mutated with the chosen rollout type and passed on to sign-up.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;

public class LoyaltyRolloutCardOptionsViewModel : ScreenViewModel
{
    private readonly IInfoMessageService _infoMessageService;
    private readonly ILoyaltyPersonalizedGreetingsManager _loyaltyPersonalizedGreetingsManager;
    private readonly IUserContext _userContext;
    /// <summary>
    /// Shared with the sign-up screen: the chosen CardRolloutType is written into it, and the same
    /// instance is emitted for navigation.
    /// </summary>
    private readonly SignUpViewModel.Parameter _parameter;
    private readonly ILoyaltyCardManager _loyaltyCardManager;
    private readonly ILoyaltyManager _loyaltyManager;

    /// <summary>
    /// Set only by BlockAndReissueVirtualCardAsync; its value is also copied into the
    /// success-screen parameter.
    /// </summary>
    private VisualState _state;

    private readonly Subject<SignUpViewModel.Parameter> _navigateToSignUp = new();
    private readonly Subject<LoyaltyCardReattachPlasticCardNavigationParameter> _navigateToReattachPlasticCard =
        new();
    private readonly Subject<AuthOrRegisterViewModel.Parameter> _navigateToAuthorization = new();
    private readonly Subject<LoyaltyCardReattachPlasticCardNavigationParameter> _showSuccessfullyReattached = new();

    public LoyaltyRolloutCardOptionsViewModel(SignUpViewModel.Parameter parameter,
                                              ILoyaltyCardManager loyaltyCardManager,
                                              IInfoMessageService infoMessageService,
                                              ILoyaltyPersonalizedGreetingsManager loyaltyPersonalizedGreetingsManager,
                                              IUserContext userContext,
                                              ILoyaltyManager loyaltyManager)
    {
        _parameter = parameter;
        _loyaltyCardManager = loyaltyCardManager;
        _infoMessageService = infoMessageService;
        _loyaltyPersonalizedGreetingsManager = loyaltyPersonalizedGreetingsManager;
        _userContext = userContext;
        _loyaltyManager = loyaltyManager;
    }

    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value)
            {
                return;
            }

            _state = value;
            RaisePropertyChanged();
        }
    }

    public string ScreenTitle => "Карта АШАН";
    public string DoYouHaveACardMessage => "У вас уже есть\nпластиковая карта АШАН?";
    public string ActivatePlasticCardButtonText => "Да";
    public string CreateVirtualCardButtonText => "Нет";

    /// <summary>
    /// True only for BlockAndReatach.
    /// </summary>
    public bool ItRolloutCardOptionsDialog => _parameter.ReattachType == LoyaltyCardReattachType.BlockAndReatach;

    public IObservable<SignUpViewModel.Parameter> GoToPersonalProfileCommand => _navigateToSignUp.Debounce();
    public IObservable<LoyaltyCardReattachPlasticCardNavigationParameter> GoToReattachPlasticCardCommand =>
        _navigateToReattachPlasticCard.Debounce();
    public IObservable<AuthOrRegisterViewModel.Parameter> NavigateToAuthorization => _navigateToAuthorization.Debounce();
    public IObservable<LoyaltyCardReattachPlasticCardNavigationParameter> ShowSuccessfullyReattachedCommand =>
        _showSuccessfullyReattached.Debounce();

    /// <summary>
    /// Also passed as the screen name in the button-click analytics events.
    /// </summary>
    protected override string ScreenName => "loyality_new_card_activation_screen";

    public override async Task Start()
    {
        await base.Start();

        _loyaltyPersonalizedGreetingsManager.TrySetupGreetingForOldUsers();
    }

    public async void OnActivatePlastic()
    {
        AppAnalytics.Firebase.ButtonClick("loyality_activate_plastic_card", ScreenName);

        // Written before branching, so sign-up receives Plastic even though the reattach path does
        // not pass this parameter on.
        _parameter.CardRolloutType = LoyaltyCardRolloutType.Plastic;

        if (_parameter.ReattachType == LoyaltyCardReattachType.BlockAndReatach)
        {
            // The reattach screen receives a new parameter with AfterBlock rather than this
            // screen's parameter.
            _navigateToReattachPlasticCard.OnNext(new LoyaltyCardReattachPlasticCardNavigationParameter
            {
                ReattachType = LoyaltyCardReattachType.AfterBlock,
            });
        }
        else
        {
            // Awaited so that the sign-up navigation is emitted only after the returned task
            // completes.
            await RemindToReviewDateOfBirthIfNeededAsync();
            _navigateToSignUp.OnNext(_parameter);
        }
    }

    public void GoToAuthorization()
    {
        // The session is cleared before the navigation event is emitted.
        Logout();
        _navigateToAuthorization.OnNext(new AuthOrRegisterViewModel.Parameter(AuthOrRegisterViewModel.VisualState.Default));
    }

    public async void OnCreateVirtual()
    {
        AppAnalytics.Firebase.ButtonClick("loyality_create_virtual_card", ScreenName);
        AppAnalytics.AppMetrica.СreateLoyaltyVirtualCard();

        _parameter.CardRolloutType = LoyaltyCardRolloutType.Virtual;

        // Both block types reissue a virtual card; for example, AfterBlock reissues here and then
        // falls through to sign-up below.
        if (_parameter.ReattachType == LoyaltyCardReattachType.BlockAndReatach || _parameter.ReattachType == LoyaltyCardReattachType.AfterBlock)
        {
            await BlockAndReissueVirtualCardAsync();
        }
        
        if (_parameter.ReattachType == LoyaltyCardReattachType.BlockAndReatach)
        {
            // State at this point reflects the reissue result, Error or Default, and is handed to
            // the success screen.
            _showSuccessfullyReattached.OnNext(new LoyaltyCardReattachPlasticCardNavigationParameter
            {
                ReattachType = _parameter.ReattachType,
                State = State
            });
        }
        else
        {
            await RemindToReviewDateOfBirthIfNeededAsync();
            _navigateToSignUp.OnNext(_parameter);
        }
    }

    private Task RemindToReviewDateOfBirthIfNeededAsync()
    {
        // The reminder is skipped for new registrations, when the profile or its first name is
        // missing or empty, or when no birthday is set; only an existing user with both gets the
        // dialog.
        if (_parameter.IsNewRegistration)
        {
            return Task.CompletedTask;
        }

        if (string.IsNullOrEmpty(_userContext.Profile?.FirstName))
        {
            return Task.CompletedTask;
        }

        if (_userContext.Profile?.Birthday is null)
        {
            return Task.CompletedTask;
        }

        return _infoMessageService.ShowDialogAsync("Проверьте дату рождения", 
                                                   "Вы сможете изменить ее только\nодин раз во время регистрации",
                                                   new[]
        {
            new AlertButton
            {
                Title = "OK",
                Type = ActionType.Positive,
            }
        });
    }


    public void Logout()
    {
         _userContext.LogOut();
    }

    private async Task BlockAndReissueVirtualCardAsync()
    {
        State = VisualState.InProgress;

        // Called with no card number or CVC, unlike the plastic reattach screen, which passes the
        // entered values.
        var apiResult = await _loyaltyCardManager.BlockAndReissueCardAsync(null, null);

        if (apiResult.IsSuccess)
        {
            // Balance and card are refreshed in parallel, each with the argument 15, but only
            // after a successful call.
            await Task.WhenAll(
                _loyaltyManager.GetBalanceAsync(15),
                _loyaltyCardManager.GetLoyaltyCard(CancellationToken.None, true, 15));
        }

        // A result that is neither success nor failure ends in Default with no refresh.
        if (apiResult.IsFailure)
        {
            _infoMessageService.ShowSnackbar("Произошла неизвестная ошибка", SnackbarImage.Error);

            State = VisualState.Error;
        }
        else
        {
            State = VisualState.Default;
        }
    }
}
