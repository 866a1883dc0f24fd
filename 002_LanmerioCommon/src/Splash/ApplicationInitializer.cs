/*
 * Runs the app's start-up sequence behind the splash screen and turns it into one
 * AppInitializationResult: a visual state, where to navigate next and an optional error with a
 * retry button. Initialize drives everything: platform setup, a VPN gate, profile sync, then
 * config, loyalty card and ecom sync run in parallel, followed by social status, maintenance, ecom
 * initialization, login and safe-entrance checks. The config helpers report failure only by
 * writing the shared State and _appInitializationConfigError fields, which Initialize resets
 * before starting them and reads after they finish. Initialize can be called again for a retry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using Microsoft.Maui.ApplicationModel;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.AdminTool.Onboardings;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.HardUpdate;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Interactors;
using Lanmerio.Common.SafeEntrance.Enums;
using Lanmerio.Common.SafeEntrance.Managers;
using Lanmerio.Common.Vpn;

namespace Lanmerio.Common.Splash;

public class ApplicationInitializer : IApplicationInitializer
{
    private readonly IAdminToolAuthorizer _adminToolAuthorizer;
    private readonly IAdminToolService _adminToolService;
    private readonly IUserContext _userContext;
    private readonly IEcomContext _ecomContext;
    private readonly ILoyaltyCardManager _loyaltyCardManager;
    private readonly ILoyaltyManager _loyaltyManager;
    private readonly IAdminContext _adminContext;
    private readonly DefaultErrorTranslator _errorTranslator;
    private readonly IHardUpdateManager _hardUpdateManager;
    private readonly ProfileInteractor _profileInteractor;
    private readonly IApplicationStateManager _applicationStateManager;
    private readonly ISafeEntranceContext _safeEntranceContext;
    private readonly ILoginManager _loginManager;
    private readonly IApplicationSettings _applicationSettings;
    private readonly IDeviceService _deviceService;
    private readonly IContactsLoader _contactsLoader;
    private readonly IVpnChecker _vpnChecker;
    private readonly OnboardingsManager _onboardingsManager;

    /// <summary>
    /// Makes _applicationStateManager.Start run once for this instance, even when Initialize is
    /// called again after an error.
    /// </summary>
    private bool _stateManagerInitialized;
    private const string RetryButtonText = "Повторить";
    /// <summary>
    /// Written by InitializeAdminApiRequest or GetUdidAndAppConfigSeparately when config loading
    /// fails; Initialize returns it once the parallel sync finishes with State set to Error.
    /// </summary>
    private AppInitError _appInitializationConfigError;

    /// <summary>
    /// Private, so only this class's methods change it; each returned AppInitializationResult
    /// carries its current value.
    /// </summary>
    private SplashViewModel.VisualState State { get; set; }

    public ApplicationInitializer(
        IUserContext userContext,
        IEcomContext ecomContext,
        ILoyaltyCardManager loyaltyCardManager,
        ILoyaltyManager loyaltyManager,
        IAdminContext adminContext,
        DefaultErrorTranslator errorTranslator,
        IHardUpdateManager hardUpdateManager,
        ProfileInteractor profileInteractor,
        IApplicationStateManager applicationStateManager,
        ISafeEntranceContext safeEntranceContext,
        ILoginManager loginManager,
        IApplicationSettings applicationSettings,
        IDeviceService deviceService,
        IAdminToolService adminToolService,
        IAdminToolAuthorizer adminToolAuthorizer,
        IContactsLoader contactsLoader,
        IVpnChecker vpnChecker,
        OnboardingsManager onboardingsManager)
    {
        _userContext = userContext;
        _ecomContext = ecomContext;
        _loyaltyCardManager = loyaltyCardManager;
        _loyaltyManager = loyaltyManager;
        _adminContext = adminContext;
        _errorTranslator = errorTranslator;
        _hardUpdateManager = hardUpdateManager;
        _profileInteractor = profileInteractor;
        _applicationStateManager = applicationStateManager;
        _safeEntranceContext = safeEntranceContext;
        _loginManager = loginManager;
        _applicationSettings = applicationSettings;
        _deviceService = deviceService;
        _adminToolService = adminToolService;
        _adminToolAuthorizer = adminToolAuthorizer;
        _contactsLoader = contactsLoader;
        _vpnChecker = vpnChecker;
        _onboardingsManager = onboardingsManager;
    }

    public async Task<AppInitializationResult> Initialize()
    {
        // iOS starts the analytics SDK here; on other platforms it is not initialized by this
        // method.
        if (_deviceService.IsiOS)
        {
            Analytics.AppAnalytics.MindboxSdk.Init();
        }

        if (_deviceService.IsAndroid)
        {
            // Not awaited: contact loading runs on the thread pool alongside start-up, and
            // SafeFireAndForget keeps its exceptions from surfacing here.
            Task.Run(_contactsLoader.LoadContacts).SafeFireAndForget();
        }

        var vpnVisible = await _vpnChecker.VpnAtAppStart();

        // A detected VPN stops start-up at this point with no navigation and no error, so none of
        // the later syncs run.
        if (vpnVisible)
            return new AppInitializationResult(SplashViewModel.VisualState.Default, SplashScreenNextNavigation.None, null);

        var profileSyncResult = await _profileInteractor.SyncProfile();

        if (profileSyncResult.IsFailure)
        {
            // An update-required failure starts the hard-update flow and ends start-up with an
            // Error state and a retry button.
            if (profileSyncResult.Error is UpdateRequiredError updateRequiredError)
            {
                _hardUpdateManager.OnHardUpdateRequired(new HardUpdateViewModel.Parameter(updateRequiredError.Message));

                var (title, message) = _errorTranslator.Translate(updateRequiredError);
                var updateError = new AppInitError(title, message, RetryButtonText);
                State = SplashViewModel.VisualState.Error;

                return new AppInitializationResult(State, SplashScreenNextNavigation.None, updateError);
            }

            // An expired session or missing token logs the user out and start-up continues as
            // unauthorized; any other sync failure is ignored.
            if (profileSyncResult.Error is SessionExpiredError or MissingToken80Error)
            {
                await _userContext.LogOut();
            }
        }

        State = SplashViewModel.VisualState.Default;
        _appInitializationConfigError = null;

        // With a config already loaded it is only refreshed; otherwise the full admin
        // initialization also sets the Udid key and falls back to loading the config alone.
        Task syncAppConfig = _adminContext.AppConfigIsNotNull ? _adminContext.SyncAppConfig() : InitializeAdminApiRequest();
        Task<Result<LoyaltyCardEntity, DomainError>> syncLoyalty = _loyaltyCardManager
           .GetLoyaltyCard(CancellationToken.None, true);

        // These run concurrently; the ecom receive-method sync is added only for an authorized
        // user.
        var tasks = new List<Task> { syncAppConfig, syncLoyalty };

        if (_userContext.Authorized)
        {
            var ecomSync = _ecomContext.SyncReceiveMethodQueued(true);
            tasks.Add(ecomSync);
        }

        // ConfigureAwait(false) means the rest of Initialize may continue on a thread-pool thread
        // instead of the caller's context.
        await Task.WhenAll(tasks).ConfigureAwait(false);

        if (syncAppConfig.IsCompleted && _adminContext.AppConfigIsNotNull)
        {
            // The animation key is cleared to an empty string when the feature is off or
            // GameConfig is null, so a key from an earlier run is not reused.
            if (_adminContext.AppConfig.GameConfig?.CustomSplashAnimationEnabled ?? false)
            {
                _adminContext.CustomSplashAnimationKey = _adminContext.AppConfig.GameConfig.CustomSplashAnimationUrl;
            }
            else
            {
                _adminContext.CustomSplashAnimationKey = string.Empty;
            }
        }

        if (_userContext.Authorized)
        {
            Analytics.AppAnalytics.MindboxSdk.LoginIfNotLogged(_userContext.Profile);
        }

        // Only the config helpers in this class can set Error during the parallel sync, so this
        // returns their stored error.
        if (State == SplashViewModel.VisualState.Error)
        {
            return new AppInitializationResult(State, SplashScreenNextNavigation.None, _appInitializationConfigError);
        }

        await GetSocialStatusAsync();

        // Both blocking maintenance kinds stop start-up, using the config's own title, message and
        // button text as the error.
        if (_adminContext.AppConfig.MaintenanceStatus is MaintenanceType.DelayedBlocking or MaintenanceType.InstantBlocking)
        {
            State = SplashViewModel.VisualState.Maintenance;
            var error = new AppInitError(
                _adminContext.AppConfig.MaintenanceTitle,
                _adminContext.AppConfig.MaintenanceMessage,
                _adminContext.AppConfig.MaintenanceButtonTitle);
            return new AppInitializationResult(State, SplashScreenNextNavigation.None, error);
        }

        State = SplashViewModel.VisualState.Default;
        if (!_stateManagerInitialized)
        {
            _applicationStateManager.Start();
            _stateManagerInitialized = true;
        }

        Result<Unit, DomainError> InitEcomResult;

        // Ecom is initialized only once; on a retry after success this block is skipped.
        if (!_ecomContext.Initialized)
        {
            InitEcomResult = await _ecomContext.Initialize().ConfigureAwait(false);
            if (InitEcomResult.IsFailure)
            {
                // Update-required also starts the hard-update flow, but either way start-up ends
                // with Error and a retry button.
                if (InitEcomResult.Error is UpdateRequiredError updateRequiredError)
                {
                    _hardUpdateManager.OnHardUpdateRequired(new HardUpdateViewModel.Parameter(updateRequiredError.Message));
                }

                var (title, message) = _errorTranslator.Translate(InitEcomResult.Error);
                State = SplashViewModel.VisualState.Error;
                return new AppInitializationResult(State, SplashScreenNextNavigation.None, new AppInitError(title, message, RetryButtonText));
            }
        }

        // Cleared here so the PIN check in NavigateToSafeEntranceIfNeeded sees true only if it is
        // set again later in this run.
        _userContext.IsAuthorizedAcrossRegistration = false;
        // A user who has seen signup but has no loyalty id is passed to the card rollout options,
        // and start-up ends with no navigation.
        if (_userContext.IsSignupWasShown && string.IsNullOrEmpty(_userContext.Profile?.LoyaltyId))
        {
            await _loginManager.ProceedLoyaltyRolloutCardOptions();
            return new AppInitializationResult(State, SplashScreenNextNavigation.None, null);
        }

        if (!_userContext.Authorized)
        {
            // Unauthorized path: the login flow gets told whether the before-auth onboardings
            // should be shown, and a false login result ends start-up with no navigation.
            var needLogOnboarding = await _onboardingsManager.ShouldShowOnboardings(OnboardingPositionType.BeforeAuth);
            var result = await _loginManager.LoginAsync(needLogOnboarding, false);
            if (!result)
            {
                return new AppInitializationResult(State, SplashScreenNextNavigation.None, null);
            }

            // After a successful login, extra promotions and promotions are reloaded, the latter
            // with forceUpdate so cached data is not used.
            await Task.WhenAll(_adminContext.UpdateExtraPromotions()).ConfigureAwait(false);
            await _adminContext.GetPromotions(forceUpdate: true);

            if (_loginManager.ShouldNavigateToProfile)
            {
                // Only Android goes on to the main screen here; other platforms get None.
                return !_deviceService.IsAndroid
                    ? new AppInitializationResult(State, SplashScreenNextNavigation.None, null)
                    : new AppInitializationResult(State, SplashScreenNextNavigation.MainScreen, null);
            }

            return NavigateToSafeEntranceIfNeeded();
        }

        // Authorized path: a SafeEntrance or AskForExtraSafe result is passed through, and any
        // other result becomes MainScreen.
        var safeEntranceResult = NavigateToSafeEntranceIfNeeded();

        return safeEntranceResult.SplashScreenNextNavigation == SplashScreenNextNavigation.SafeEntrance
               || safeEntranceResult.SplashScreenNextNavigation == SplashScreenNextNavigation.AskForExtraSafe
            ? safeEntranceResult
            : new AppInitializationResult(State, SplashScreenNextNavigation.MainScreen, null);
    }

    /// <summary>
    /// Loads config, extra promotions and the Udid key in a single admin call that needs the active
    /// store's city and id. Failure is recorded in State and _appInitializationConfigError; an
    /// exception anywhere in the block falls back to loading the config alone.
    /// </summary>
    private async Task InitializeAdminApiRequest()
    {
        try
        {
            var fias = _ecomContext.ActiveStore.City.FiasId;
            var storeId = _ecomContext.ActiveStore.Id.ToString();
            var deviceId = _deviceService.Udid;

            Result<AdminTool.Models.Initialization, DomainError> initializeResult = await _adminToolService.Initialize(deviceId, fias!, storeId);

            if (initializeResult.IsFailure)
            {
                var (title, message) = _errorTranslator.Translate(initializeResult.Error);
                _appInitializationConfigError = new AppInitError(title, message, RetryButtonText);
                State = SplashViewModel.VisualState.Error;

                // An update-required failure also starts the hard-update flow and stops here
                // without touching the admin context.
                if (initializeResult.Error is UpdateRequiredError updateRequiredError)
                {
                    _hardUpdateManager.OnHardUpdateRequired(new HardUpdateViewModel.Parameter(updateRequiredError.Message));
                    return;
                }
            }

            // Both start-up setters take their values from the successful result's Value.
            _adminContext.InitializeAppConfigAndExtraPromotionAtAppStart(initializeResult.Value.AppConfig, initializeResult.Value.ExtraPromotions);
            _adminToolAuthorizer.InitializeUdidKeyAtAppStart(initializeResult.Value.Udid.Key);
        }
        catch (Exception)
        {
            await GetUdidAndAppConfigSeparately();
        }
    }

    /// <summary>
    /// Fallback that loads only the app config; the Udid key is not set on this path. Success
    /// clears State and the stored error, and failure records them like the main path.
    /// </summary>
    private async Task GetUdidAndAppConfigSeparately()
    {
        var getAppConfigRequest = await _adminContext.GetAppConfig();

        if (getAppConfigRequest.IsFailure)
        {
            // The hard-update flow starts here, but the error and Error state below are still
            // recorded.
            if (getAppConfigRequest.Error is UpdateRequiredError updateRequiredError)
            {
                _hardUpdateManager.OnHardUpdateRequired(new HardUpdateViewModel.Parameter(updateRequiredError.Message));
            }

            var (title, message) = _errorTranslator.Translate(getAppConfigRequest.Error);
            _appInitializationConfigError = new AppInitError(title, message, RetryButtonText);
            State = SplashViewModel.VisualState.Error;
        }
        else
        {
            State = SplashViewModel.VisualState.Default;
            _appInitializationConfigError = null;
        }
    }

    /// <summary>
    /// Copies the loyalty social status into the in-memory profile and segment list, then sends a
    /// profile update notification.
    /// </summary>
    private async Task GetSocialStatusAsync()
    {
        // The status is requested before the profile null check, so the call happens even without
        // a profile.
        var (isSuccess, _, response) = await _loyaltyManager.GetSocialStatusAsync(3);
        if (_userContext.Profile != null)
        {
            if (isSuccess)
            {
                var profileFromContext = _userContext.Profile;
                // Both flags are overwritten on success; for example, a response with code
                // FLAG_SOCIAL and Value true sets IsConfirmedSocialStatus to true and
                // IsLanmerioEmployee to false.
                profileFromContext.IsLanmerioEmployee = response.Code == "FLAG_EMPLOYEE" && response.Value;
                profileFromContext.IsConfirmedSocialStatus = response.Code == "FLAG_SOCIAL" && response.Value;
                _userContext.Profile = profileFromContext;

                _userContext.LoyaltyProgramSegments = response.Segments.Select(x => x.Code).ToList();

                if (_adminContext.AppConfigIsNotNull)
                {
                    _adminContext.AppConfig?.StampsConfig?.SetSocialStatus(response);
                }
            }

            // The notification is sent even when the request failed, carrying the unchanged
            // profile.
            _userContext.UpdateProfileWithNotify(_userContext.Profile, true);
        }
    }

    /// <summary>
    /// Picks the next screen after start-up: the PIN entrance when a PIN code exists, a one-time
    /// extra-safe prompt for a newer major version, otherwise None.
    /// </summary>
    private AppInitializationResult NavigateToSafeEntranceIfNeeded()
    {
        if (_safeEntranceContext.IsPinCodeCreated && !_userContext.IsAuthorizedAcrossRegistration)
        {
            return new AppInitializationResult(State, SplashScreenNextNavigation.SafeEntrance, null);
        }

        // Example: state NotAnswered, app major 5, stored 4, so 5 is stored and the prompt is
        // returned; on the next start 5 > 5 is false and the prompt is skipped until the major
        // version rises again.
        if (_safeEntranceContext.ExtraSafeState == (int)ExtraSafeStates.NotAnswered && AppInfo.Version.Major > _safeEntranceContext.CurrentAppVersion)
        {
            _safeEntranceContext.CurrentAppVersion = AppInfo.Version.Major;
            return new AppInitializationResult(State, SplashScreenNextNavigation.AskForExtraSafe, null);
        }

        return new AppInitializationResult(State, SplashScreenNextNavigation.None, null);
    }

}
