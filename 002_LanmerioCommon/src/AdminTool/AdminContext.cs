/*
 * Holds admin-configured app state: the remote app config, the promotions for the active store,
 * the extra promotions, and per-device flags for onboarding, tooltips, the eco check and game
 * popups. Values that must survive restarts are stored in Preferences under one shared container
 * name, while the two session flags live in fields and start false on every launch. Promotions are
 * reloaded whenever the active store changes. They are kept in a UI-bound collection that is
 * exposed read-only, along with an observable that reports each change. App config is seeded at
 * startup, fetched lazily by GetAppConfig, or refreshed by SyncAppConfig, which lets one caller in
 * at a time and skips the fetch if the last load was under five seconds ago.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Lanmerio.Common.AdminTool.Models;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.AdminTool;

using System.Reactive;
using System.Reactive.Linq;
using System.Linq;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base.Errors.Domain;

public class AdminContext : IAdminContext, INotifyPropertyChanged
{
    /// <summary>
    /// Container name used by every persisted value here; CleanDeinitialize clears this whole
    /// container at once.
    /// </summary>
    public const string ADMIN_CONTEXT_PREFERENCES = "AdminContextPreferences";

    /// <summary>
    /// Kept in a field rather than Preferences, so it starts false on each launch and is reset on
    /// logout; the setter raises PropertyChanged only on a real change.
    /// </summary>
    public bool ShowedStartOnboardingsThisSession 
    {
        get => _showedStartOnboardingsThisSession;
        private set
        {
            if (_showedStartOnboardingsThisSession == value)
            {
                return;
            }
            _showedStartOnboardingsThisSession = value;
            OnPropertyChanged();
        }
    }
    
    public bool ShowedTooltipThisSession 
    {
        get => _showedTooltipThisSession;
        private set 
        {
            if (_showedTooltipThisSession == value)
            {
                return;
            }
            _showedTooltipThisSession = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Persisted count of tooltip popups shown across all sessions; ShouldShowTooltipPopup compares
    /// it with a caller-supplied limit, and logout does not reset it.
    /// </summary>
    private int NumberOfTooltipPopups
    {
        get => Preferences.Get(
            nameof(NumberOfTooltipPopups), 
            default(int), 
            ADMIN_CONTEXT_PREFERENCES);
        set
        {
            if (NumberOfTooltipPopups == value)
            {
                return;
            }
            Preferences.Set(nameof(NumberOfTooltipPopups), value, ADMIN_CONTEXT_PREFERENCES);
            OnPropertyChanged();
        }
    }

    public bool ShowedEcoCheck
    {
        get => Preferences.Get(
            nameof(ShowedEcoCheck), 
            default(bool), 
            ADMIN_CONTEXT_PREFERENCES);
        set
        {
            if (ShowedEcoCheck == value)
            {
                return;
            }

            Preferences.Set(nameof(ShowedEcoCheck), value, ADMIN_CONTEXT_PREFERENCES);
            OnPropertyChanged();
        }
    }
    
    public bool ShowedGameAnimationPopup
    {
        get => Preferences.Get(
            nameof(ShowedGameAnimationPopup), 
            default(bool), 
            ADMIN_CONTEXT_PREFERENCES);
        set
        {
            if (ShowedGameAnimationPopup == value)
            {
                return;
            }

            Preferences.Set(nameof(ShowedGameAnimationPopup), value, ADMIN_CONTEXT_PREFERENCES);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Reads DateTime.MinValue until OnGamePopupShown first stores the current UTC time.
    /// </summary>
    public DateTime GamePopupLastShowTime
    {
        get => Preferences.Get(
            nameof(GamePopupLastShowTime), 
            DateTime.MinValue, 
            ADMIN_CONTEXT_PREFERENCES);
        set
        {
            if (DateTime.Equals(GamePopupLastShowTime, value))
            {
                return;
            }

            Preferences.Set(nameof(GamePopupLastShowTime), value, ADMIN_CONTEXT_PREFERENCES);
            OnPropertyChanged();
        }
    }

    public bool GamePopupDontShowFlag
    {
        get => Preferences.Get(
            nameof(GamePopupDontShowFlag), 
            default(bool), 
            ADMIN_CONTEXT_PREFERENCES);
        set
        {
            if (GamePopupDontShowFlag == value)
            {
                return;
            }

            Preferences.Set(nameof(GamePopupDontShowFlag), value, ADMIN_CONTEXT_PREFERENCES);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Reads an empty string when nothing is stored; the ordinal comparison means a change in
    /// letter case alone is still saved and notified.
    /// </summary>
    public string CustomSplashAnimationKey
    {
        get => Preferences.Get(
            nameof(CustomSplashAnimationKey), 
            string.Empty, 
            ADMIN_CONTEXT_PREFERENCES);
        set
        {
            if (string.Equals(CustomSplashAnimationKey, value, StringComparison.Ordinal))
            {
                return;
            }

            Preferences.Set(nameof(CustomSplashAnimationKey), value, ADMIN_CONTEXT_PREFERENCES);
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Index of the last game animation returned, persisted so the rotation continues across
    /// launches.
    /// </summary>
    private int LastGameAnimationIndex 
    {
        get => Preferences.Get(
            nameof(LastGameAnimationIndex), 
            0, 
            ADMIN_CONTEXT_PREFERENCES);
        set
        {
            if (LastGameAnimationIndex == value)
            {
                return;
            }

            Preferences.Set(
                nameof(LastGameAnimationIndex), value, 
                ADMIN_CONTEXT_PREFERENCES);
            OnPropertyChanged();
        }
    }
    
    private readonly IEcomContext _ecomContext;
    private readonly IAdminToolService _adminToolService;
    private readonly IPromotionRepository _promotionRepository;
    private readonly IUserContext _userContext;
    private readonly IAdminToolAuthorizer _adminToolAuthorizer;
    /// <summary>
    /// Lets only one SyncAppConfig run at a time so concurrent callers do not start parallel
    /// fetches; GetAppConfig and the startup initializer do not take it.
    /// </summary>
    private readonly SemaphoreSlim _semaphoreAppConfig = new SemaphoreSlim(1);
    /// <summary>
    /// Starts at MinValue so the first SyncAppConfig is always outside the five-second window and
    /// fetches.
    /// </summary>
    private DateTime _appConfigUpdateTime = DateTime.MinValue;
    private AppConfig _appConfig;
    
    private readonly ObservableRangeCollection<Promotion> _promotions = new ObservableRangeCollection<Promotion>();
    private List<ExtraPromotion> _extraPromotions = new List<ExtraPromotion>();
    
    /// <summary>
    /// Ids of extra promotions already shown, saved as a whole list through PreferencesEx; Add does
    /// not skip ids already present.
    /// </summary>
    private List<int> _showedExtraPromotions;

    private bool _showedStartOnboardingsThisSession;
    private bool _showedTooltipThisSession;

    public AdminContext(
        IEcomContext ecomContext,
        IAdminToolService adminToolService, 
        IPromotionRepository promotionRepository, 
        IUserContext userContext,
        IAdminToolAuthorizer adminToolAuthorizer)
    {
        _ecomContext = ecomContext;
        _adminToolService = adminToolService;
        _promotionRepository = promotionRepository;
        _userContext = userContext;
        _adminToolAuthorizer = adminToolAuthorizer;
        // Restores the list saved by AddShowedExtraPromotion, or starts empty when nothing is
        // stored.
        _showedExtraPromotions = PreferencesEx.Get<List<int>>(nameof(_showedExtraPromotions), ADMIN_CONTEXT_PREFERENCES) ?? new List<int>();
        
        // Forces a promotions reload on every ActiveStore change, so the list follows the current
        // store's city and store id.
        _ecomContext
            .OnPropertyChanges(x => x.ActiveStore)
            .PerformSamplingTask(async (store) => await GetPromotions(forceUpdate: true))
            .Subscribe();
        
        // Logout resets the session flags and the eco-check and game-animation flags, clears the
        // promotions and removes the stored LastNewAppVersion so it reads empty; the tooltip
        // count, game popup time and don't-show flag, and the shown extra promotions are kept.
        _userContext.AfterLoggedOut += () =>
        {
            ShowedTooltipThisSession = false;
            ShowedStartOnboardingsThisSession = false;
            ShowedEcoCheck = false;
            ShowedGameAnimationPopup = false;

            _promotions.Clear();
            Preferences.Remove(nameof(LastNewAppVersion), ADMIN_CONTEXT_PREFERENCES);
            
            return Task.CompletedTask;
        };

        // Consumers get a read-only view of the collection; PromotionsChanged emits that whole
        // view on each collection change.
        Promotions = _promotions.AsReadOnly();

        PromotionsChanged = Promotions
            .CollectionChangedAsObservable()
            .Select((_) => Promotions);
    }
    
    /// <summary>
    /// Marks the offer as viewed only while promotions are loaded. It stores an empty string under
    /// a per-id key, passing no container name. It then forces item 0 and Promotions to notify, so
    /// bound views re-read values such as CountOfNewMyOffers.
    /// </summary>
    public void SaveViewedMyOfferId(int id)
    {
        if (Promotions.Count > 0)
        {
            PreferencesEx.Set($"VIEWED_MY_OFFER_{id}", string.Empty);
            
            _promotions.ForceNotifyItemChanged(0);
            OnPropertyChanged(nameof(Promotions));
        }
    }

    /// <summary>
    /// The stored value is empty, so only the key's presence matters, and null means not viewed.
    /// </summary>
    public bool IsMyOfferViewed(int id)
    {
        var value = PreferencesEx.Get<string>($"VIEWED_MY_OFFER_{id}", null);
        return value != null;
    }

    /// <summary>
    /// Throws until GetAppConfig, SyncAppConfig or the startup initializer has set a config; code
    /// that can run earlier checks AppConfigIsNotNull first.
    /// </summary>
    public AppConfig AppConfig => _appConfig ?? throw new InvalidOperationException("AppConfig is not initialized yet");
    
    public bool AppConfigIsNotNull => _appConfig != null;
    
    public string LastNewAppVersion
    {
        get => Preferences.Get(
            nameof(LastNewAppVersion),
            string.Empty,
            ADMIN_CONTEXT_PREFERENCES);
        set
        {
            if (string.Equals(LastNewAppVersion, value, StringComparison.Ordinal))
            {
                return;
            }
            
            Preferences.Set(nameof(LastNewAppVersion), value, ADMIN_CONTEXT_PREFERENCES);
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Fetches only while no config is cached; after that it always returns the cached value
    /// without refreshing. A failed fetch leaves the config null, so the next call tries again.
    /// </summary>
    public async Task<Result<AppConfig, DomainError>> GetAppConfig()
    {
        if (!AppConfigIsNotNull)
        {
            var appConfigResult = await _adminToolService.AppConfig();

            if (appConfigResult.IsFailure)
            {
                return appConfigResult;
            }

            _appConfigUpdateTime = DateTime.UtcNow;
            _appConfig = appConfigResult.Value;
        }
        
        return Result.Success<AppConfig, DomainError>(_appConfig);
    }

    /// <summary>
    /// Setting the timestamp makes a SyncAppConfig call within five seconds return this config
    /// without a request.
    /// </summary>
    public void InitializeAppConfigAndExtraPromotionAtAppStart(AppConfig appConfig, List<ExtraPromotion> extraPromotions)
    {
        _appConfigUpdateTime = DateTime.UtcNow;
        _appConfig = appConfig;
        _extraPromotions = extraPromotions;
    }
    
    /// <summary>
    /// Example: with a config loaded at 12:00:00 UTC, a call at 12:00:03 returns the cache and a
    /// call at 12:00:06 fetches. A failed fetch returns the failure and keeps the old config and
    /// timestamp, so the next call retries.
    /// </summary>
    public async Task<Result<AppConfig, DomainError>> SyncAppConfig()
    {
        await _semaphoreAppConfig.WaitAsync();
        
        try
        {
            if (DateTime.UtcNow - _appConfigUpdateTime < TimeSpan.FromSeconds(5))
            {
                return Result.Success<AppConfig, DomainError>(_appConfig);
            }
            
            var appConfigResult = await _adminToolService.AppConfig();

            if (appConfigResult.IsFailure)
            {
                return appConfigResult;
            }

            _appConfigUpdateTime = DateTime.UtcNow;
            _appConfig = appConfigResult.Value;
        }
        finally
        {
            // Released in finally so a thrown fetch does not leave later callers waiting on the
            // semaphore.
            _semaphoreAppConfig.Release();
        }
        
        return Result.Success<AppConfig, DomainError>(_appConfig);
    }

    /// <summary>
    /// Clearing the container wipes every persisted flag, the tooltip count, the animation index
    /// and the saved shown-extra list; the viewed-offer keys written without a container name are
    /// not part of this clear.
    /// </summary>
    public Task CleanDeinitialize()
    {
        _appConfig = null;
        _promotions.Clear();
        _extraPromotions.Clear();
        _showedExtraPromotions.Clear();
        Preferences.Clear(ADMIN_CONTEXT_PREFERENCES);
        
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Counts promotions placed in MyOffers whose id has no viewed key; any exception is sent to
    /// analytics and the count falls back to 0.
    /// </summary>
    public int CountOfNewMyOffers
    { 
        get
        {
            try
            {
                return Promotions.Any() 
                    ? Promotions.Count(promotion => promotion.Positions.Contains(Position.MyOffers) && !IsMyOfferViewed(promotion.Id))
                    : 0;
            }
            catch (Exception e)
            {
                AppAnalytics.AppCenter.TrackEvent($"CountOfNewMyOffers exception: {e}");
            }
            
            return 0;
        }
    }

    public ReadOnlyObservableCollection<Promotion> Promotions { get; }
    
    /// <summary>
    /// Without forceUpdate, a non-empty cache is returned as a copy, and an empty cache always
    /// triggers a request. Segments are sent only when the user has at least one, otherwise null.
    /// The store id is zero-padded to three digits, so 7 becomes "007". A failure is returned
    /// without touching the current list.
    /// </summary>
    public async Task<Result<List<Promotion>, DomainError>> GetPromotions(bool forceUpdate = false)
    {
        if (!forceUpdate && _promotions.Count > 0)
        {
            return Result.Success<List<Promotion>, DomainError>(_promotions.ToList());
        }
        
        var segments = _userContext.LoyaltyProgramSegments is {Count: > 0} ? _userContext.LoyaltyProgramSegments : null;
        var result = await _promotionRepository.Promotions(_ecomContext.ActiveStore.City.FiasId, _ecomContext.ActiveStore.Id.ToString("D3"), segments)
            .ConfigureAwait(false);
        
        if (result.IsSuccess)
        {
            // The collection is bound to the UI, so it is replaced on the main thread. The lock keeps
            // two loads from replacing the range at once.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                lock (_promotions)
                {
                    _promotions.ReplaceRange(result.Value);
                }
            });
        }
        
        return result;
    }

    public IObservable<IReadOnlyList<Promotion>> PromotionsChanged { get; }
    
    /// <summary>
    /// Loads promotions only if the cache is empty; a load failure is not passed on and ends in the
    /// same NoDataError as an unknown id.
    /// </summary>
    public async Task<Result<Promotion, DomainError>> Promotion(int id)
    {
        if (_promotions.Count == 0)
        {
            await GetPromotions();
        }

        var promotion = _promotions.FirstOrDefault(x => x.Id == id);
        
        if (promotion != null)
        {
            return Result.Success<Promotion, DomainError>(promotion);
        }
        
        return Result.Failure<Promotion, DomainError>(
            new NoDataError());
    }

    /// <summary>
    /// Returns the live list instance, which UpdateExtraPromotions replaces rather than mutates.
    /// </summary>
    public List<ExtraPromotion> ExtraPromotions()
    {
        return _extraPromotions;
    }

    /// <summary>
    /// Fetches for the active store's city; on failure the previous list stays in place.
    /// </summary>
    public async Task UpdateExtraPromotions()
    {
        var extraPromotions = await _promotionRepository
            .ExtraPromotions(_ecomContext.ActiveStore.City.FiasId)
            .ConfigureAwait(false);
        
        if (extraPromotions.IsSuccess)
        {
            _extraPromotions = extraPromotions.Value;
        }
    }

    /// <summary>
    /// The whole list is rewritten to Preferences on each call.
    /// </summary>
    public void AddShowedExtraPromotion(int id)
    {
        _showedExtraPromotions.Add(id);
        
        PreferencesEx.Set(nameof(_showedExtraPromotions), _showedExtraPromotions, ADMIN_CONTEXT_PREFERENCES);
    }

    public bool IsShowedExtraPromotion(int id)
    {
        return _showedExtraPromotions.Contains(id);
    }
    
    public void OnStartOnboardingsShown()
    {
        ShowedStartOnboardingsThisSession = true;
    }
    
    /// <summary>
    /// With a limit of 3, after three popups across any sessions ShouldShowTooltipPopup stays false
    /// until CleanDeinitialize.
    /// </summary>
    public void OnTooltipPopupShown()
    {
        ShowedTooltipThisSession = true;
        NumberOfTooltipPopups++;
    }
    
    public bool ShouldShowTooltipPopup(int limit)
    {
        return NumberOfTooltipPopups < limit && !ShowedTooltipThisSession;
    }
    
    /// <summary>
    /// Returns null without a config, a game config or any animations. Trace with 3 animations and
    /// a stored index of 0: calls return items 1 and 2, then the index is 2, so it resets to 0 and
    /// returns item 0. A fresh install therefore starts at the second animation.
    /// </summary>
    public GameAnimation GetNextGameAnimation()
    {
        if (
            !AppConfigIsNotNull ||
            AppConfig.GameConfig == null ||
            AppConfig.GameConfig.Animations.Count == 0)
        {
            return null;
        }
        
        if (LastGameAnimationIndex >= AppConfig.GameConfig.Animations.Count - 1)
        {
            LastGameAnimationIndex = 0;
            return AppConfig.GameConfig.Animations.FirstOrDefault();
        }
        
        LastGameAnimationIndex++;
        return AppConfig.GameConfig.Animations.ElementAt(LastGameAnimationIndex);
    }

    public void OnGamePopupShown()
    {
        GamePopupLastShowTime = DateTime.UtcNow;
    }

    public void OnGameAnimationPopupShown()
    {
        ShowedGameAnimationPopup = true;
    }

    public void OnEcoCheckShown()
    {
        ShowedEcoCheck = true;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    
    /// <summary>
    /// CallerMemberName fills in the property name when this is called from a setter.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// True only with a loaded config, a present and enabled game config, and the current UTC time
    /// between BeginsOn and EndsOn, both ends included.
    /// </summary>
    public bool IsGameActive()
    {
        return AppConfigIsNotNull && AppConfig.GameConfig != null
                && AppConfig.GameConfig.GameEnabled
                && AppConfig.GameConfig.BeginsOn <= DateTime.UtcNow && AppConfig.GameConfig.EndsOn >= DateTime.UtcNow;
    }
}
