/*
 * Backs a loyalty tab screen. The constructor adds a loyalty card element, reads game banner
 * settings, loads promotions into BannerList whenever the active store changes, and routes
 * RefreshCommand into OnRefresh. Start watches promotions to build the new-offers counter, shows
 * filtered tooltips and queues the onboarding. OnResumed checks onboarding again, re-sorts banners
 * and refreshes. Click handlers push values into private subjects, which are exposed to the view
 * as observables passed through Debounce(300). The fields _firstStart and
 * _onboardingWasAddedToQueue are shared by Start, OnResumed and ResolveShowOnboardings so the
 * onboarding is triggered at most once per instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Microsoft.Maui.Storage;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using AsyncAwaitBestPractices;
using Lanmerio.Common;
using Lanmerio.Common.LoyaltyProgram.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Deeplinks;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Home;
using Lanmerio.Common.Tooltips;
using Lanmerio.Common.Promotions;
using Lanmerio.Common.NewYearGame;
using Lanmerio.Common.DynamicFeedback;
using Lanmerio.Common.AdminTool.Onboardings;

namespace Lanmerio.Common.LoyaltyProgram
{
    [RequiresAuthorization]
    public class LoyaltyTabViewModel : ScreenViewModel, IYandexMetricaScreenViewModel
    {
        private readonly IUserContext _userContext;
        private readonly IEcomContext _ecomContext;
        private readonly IAdminContext _adminContext;
        private readonly ITooltipsManager _tooltipsManager;
        private readonly OnboardingsManager _onboardingsManager;

        /// <summary>
        /// Private sources for navigation. Click handlers call OnNext on them, and the public
        /// properties below expose each one through Debounce(300).
        /// </summary>
        private readonly Subject<bool> _navigateSocialStatus = new ();
        private readonly Subject<FAQViewModel.Parameter> _navigateFaq = new();
        private readonly Subject<DynamicFeedbackViewModel.Parameter> _navigateContactUs = new();
        private readonly Subject<InfoPageViewModel.Parameter> _navigateRules = new();
        private readonly Subject<Unit> _navigateToPointsTransfer = new();
        private readonly Subject<Unit> _navigateToReissuePlasticOptions = new();
        private readonly Subject<LoyaltyCardReattachPlasticCardNavigationParameter> _navigateToReattach = new();
        private readonly Subject<Deeplink> _openDeeplink = new();
        private readonly Subject<PromotionViewModel.Parameter> _openPromotion = new();
        private readonly Subject<ProductsViewModel.Parameter> _openCashbackProducts = new();
        private readonly Subject<Unit> _myOffers = new();
        private readonly Subject<TooltipViewModel.Parameter> _openTooltips = new();
        private readonly Subject<SantaPopupDialogViewModel.Parameter> _openNewYearSantaPopup = new();
        private readonly Subject<Unit> _openNewYearGame = new();

        /// <summary>
        /// Backing field for CashbackProductsNavigationParameter. It stays null until the first
        /// cashback click.
        /// </summary>
        private ProductsViewModel.Parameter? cashbackProductsNavigationParameter;

        /// <summary>
        /// Starts as InProgress. Start and OnResumed switch it back to Default once their awaited
        /// work is done.
        /// </summary>
        private VisualState state = VisualState.InProgress;

        public VisualState State
        {
            get => state;
            private set => this.RaiseAndSetIfChanged(ref state, value);
        }

        /// <summary>
        /// Marked null! because the constructor assigns it before anything can read it.
        /// </summary>
        private LoyaltyCardElementViewModel loyaltyCardViewModel = null!;

        public LoyaltyCardElementViewModel LoyaltyCardViewModel
        {
            get => loyaltyCardViewModel;
            private set => this.RaiseAndSetIfChanged(ref loyaltyCardViewModel, value);
        }

        private UICommand refreshCommand = new();

        public UICommand RefreshCommand
        {
            get => refreshCommand;
            private set => this.RaiseAndSetIfChanged(ref refreshCommand, value);
        }

        /// <summary>
        /// Triggered at the end of OnRefresh to tell subscribers that the card load and
        /// receive-method sync have completed.
        /// </summary>
        public UICommand RefreshDoneCommand { get; } = new();

        private string newOffersCountText = string.Empty;

        public LoyaltyTabViewModel(IUserContext userContext,
            IInfoMessageService messageService,
            IStoreService storeService,
            IEcomContext ecomContext,
            IAdminContext adminContext,
            ITooltipsManager tooltipsManager,
            Func<ScreenViewModel, LoyaltyCardElementViewModel> loyaltyCardElementVMFactory,
            OnboardingsManager onboardingsManager)
        {
            _userContext = userContext;
            _ecomContext = ecomContext;
            _adminContext = adminContext;
            _tooltipsManager = tooltipsManager;
            _onboardingsManager = onboardingsManager;

            // Assigning through the property raises a change notification, and the same instance
            // is added to ElementViewModels.
            ElementViewModels.Add(LoyaltyCardViewModel = loyaltyCardElementVMFactory(this));

            // The banner is enabled only when the game is active and GameConfig.BannerEnabled is
            // true. A missing GameConfig counts as false.
            GameBannerEnabled = _adminContext.IsGameActive() && (_adminContext.AppConfig.GameConfig?.BannerEnabled ?? false);
            GameBannerAnimationUrl = _adminContext.AppConfig?.GameConfig?.BannerAnimationUrl ?? string.Empty;
            GameBannerImageUrl = _adminContext.AppConfig?.GameConfig?.BannerImageUrl ?? string.Empty;

            // StartWith makes the current ActiveStore trigger a first promotions load right away.
            // Later store changes then reload the list. The subscription is released with
            // CloseDisposable.
            _ecomContext.OnPropertyChanges(x => x.ActiveStore)
                .StartWith(_ecomContext.ActiveStore)
                .PerformSamplingTask(LoadPromotions)
                .Subscribe()
                .AddTo(CloseDisposable);

            // Refresh requests from the view go through PerformDebouncingTask before reaching
            // OnRefresh.
            RefreshCommand
                .PerformDebouncingTask(OnRefresh)
                .Subscribe()
                .AddTo(CloseDisposable);
        }

        /// <summary>
        /// If the onboarding check has already finished, its result is used at once without a
        /// spinner. Otherwise State shows progress while the code waits for both the check and a
        /// 1000 ms delay, so the spinner stays up for at least one second.
        /// </summary>
        public override async Task OnResumed()
        {
            await base.OnResumed();

            var shouldShowOnboardingsTask = _onboardingsManager.ShouldShowOnboardings(OnboardingPositionType.LoyaltyPage);

            if (shouldShowOnboardingsTask.IsCompleted)
            {
                ResolveShowOnboardings(await shouldShowOnboardingsTask);
            }
            else
            {
                State = VisualState.InProgress;

                await Task.WhenAll(shouldShowOnboardingsTask, Task.Delay(1000));

                ResolveShowOnboardings(shouldShowOnboardingsTask.Result);

                State = VisualState.Default;
            }

            // After this point, ResolveShowOnboardings may queue the onboarding on later resumes.
            // On the first resume it only re-sorts banners.
            _firstStart = false;

            // Not awaited, so OnResumed returns before the card load and sync finish.
            OnRefresh();
        }

        /// <summary>
        /// Calls Update on each banner, then re-sorts the list. The second OrderBy is stable, so
        /// the final order is unviewed banners first, each group ordered by earliest EndsOn. For
        /// example, viewed A ending on the 1st and unviewed B ending on the 5th sort as B, A.
        /// </summary>
        private void UpdateBannerListIfNeed()
        {
            foreach (var banner in BannerList)
            {
                banner.Update();
            }

            BannerList.SetState(BannerList
                .OrderBy(b => b.EndsOn)
                .OrderBy(b => b.IsViewed).ToList());
        }

        public string Title => $"Здравствуйте, {_userContext.Profile.FirstName}";

        public LinkedText SocialStatusHint => new LinkedText(
            "Если вы относитесь к социальной категории граждан, зайдите в Профиль, мы расскажем вам о дополнительных возможностях.",
            "Профиль", OpenProfile);
        /// <summary>
        /// Persisted in Preferences under the key "SocialStatusHintVisible", which defaults to
        /// true. The hint also requires a profile without a confirmed social status that is not an
        /// employee profile.
        /// </summary>
        public bool SocialStatusHintVisible
        {
            get => Preferences.Get(nameof(SocialStatusHintVisible), defaultValue: true)
                && !_userContext.Profile!.IsConfirmedSocialStatus && !_userContext.Profile!.IsLanmerioEmployee;
            private set
            {
                // The comparison uses the full computed getter. Setting false while the profile
                // already hides the hint writes nothing to Preferences.
                if (SocialStatusHintVisible == value)
                {
                    return;
                }
                Preferences.Set(nameof(SocialStatusHintVisible), value);

                RaisePropertyChanged(nameof(SocialStatusHintVisible));
            }
        }


        public string MyCashbackText => "Мой Кешбэк";

        /// <summary>
        /// Depends on AppConfig, which is why OnRefresh raises a change notification for it.
        /// </summary>
        public string GiftPointsButton => _adminContext.AppConfig?.StampsConfig?.AllowStampsTransfer == true
            ? "Подарить баллы\nи марки"
            : "Подарить баллы";

        public string MyOffers => "Мои предложения";

        public string NewOffersCountText
        {
            get => newOffersCountText;
            private set
            {
                // The comparison ignores case, so a new value that differs only in letter case is
                // not stored.
                if (string.Equals(newOffersCountText, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref newOffersCountText, value);
            }
        }

        public string NewYearGamePlayButtonText => _adminContext.AppConfig?.GameConfig?.ButtonText ?? "Играть";

        private bool gameBannerEnabled;

        public bool GameBannerEnabled
        {
            get => gameBannerEnabled;
            private set => this.RaiseAndSetIfChanged(ref gameBannerEnabled, value);
        }

        private string gameBannerAnimationUrl = string.Empty;

        public string GameBannerAnimationUrl
        {
            get => gameBannerAnimationUrl;
            private set
            {
                if (string.Equals(gameBannerAnimationUrl, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref gameBannerAnimationUrl, value);
            }
        }

        private string gameBannerImageUrl = string.Empty;

        public string GameBannerImageUrl
        {
            get => gameBannerImageUrl;
            private set
            {
                if (string.Equals(gameBannerImageUrl, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref gameBannerImageUrl, value);
            }
        }
        
        /// <summary>
        /// Filled by LoadPromotions with at most three Loyalty-position promotions. It is re-sorted
        /// in place by UpdateBannerListIfNeed.
        /// </summary>
        public ObservableRangeCollection<BannerItemViewModel> BannerList { get; } = new();

        public string FAQButton => "Вопросы и ответы";
        public string ContactsButton => "Связаться с нами";
        public string AddCardButton => "Добавить пластиковую карту";
        public string RulesButton => "Правила программы лояльности";

        public IObservable<bool> NavigateToSocialStatusCommand => _navigateSocialStatus.Debounce(300);
        public IObservable<FAQViewModel.Parameter> NavigateFAQCommand => _navigateFaq.Debounce(300);

        public IObservable<DynamicFeedbackViewModel.Parameter> NavigateContactUsCommand => _navigateContactUs.Debounce(300);

        public IObservable<InfoPageViewModel.Parameter> NavigateLoyaltyRulesCommand => _navigateRules.Debounce(300);

        public IObservable<ProductsViewModel.Parameter> OpenCashbackProducts => _openCashbackProducts.Debounce(300);
        public IObservable<TooltipViewModel.Parameter> OpenTooltipsCommand => _openTooltips.Debounce(300);
        public IObservable<SantaPopupDialogViewModel.Parameter> OpenNewYearSantaPopup => _openNewYearSantaPopup.Debounce(300);
        public IObservable<Unit> OpenNewYearGame => _openNewYearGame.Debounce(300);

        public string AddPlasticCard => "Добавить пластиковую карту";

        public IObservable<Unit> NavigateToPointsTransferCommand => _navigateToPointsTransfer.Debounce(300);

        public IObservable<Unit> NavigateToReissuePlasticOptionsCommand =>
            _navigateToReissuePlasticOptions.Debounce(300);

        public IObservable<LoyaltyCardReattachPlasticCardNavigationParameter> GoToReattachPlasticCardCommand =>
            _navigateToReattach.Debounce(300);

        public IObservable<Unit> OpenMyOffersCommand => _myOffers.Debounce(300);

        public IObservable<PromotionViewModel.Parameter> OpenPromotionDetailsCommand => _openPromotion.Debounce(300);
        public IObservable<Deeplink> OpenDeeplinkCommand => _openDeeplink.Debounce(300);

        /// <summary>
        /// Unlike the other commands, this has a public setter. Start and ResolveShowOnboardings
        /// trigger it with the LoyaltyPage position.
        /// </summary>
        private UICommand<OnboardingsViewModel.Parameter> openOnboardingsCommand = new UICommand<OnboardingsViewModel.Parameter>();

        public UICommand<OnboardingsViewModel.Parameter> OpenOnboardingsCommand
        {
            get => openOnboardingsCommand;
            set => this.RaiseAndSetIfChanged(ref openOnboardingsCommand, value);
        }

        /// <summary>
        /// Created once through ??= and reused by every CashbackClicked. It loads products by
        /// cashback availability with an empty code.
        /// </summary>
        private ProductsViewModel.Parameter CashbackProductsNavigationParameter => cashbackProductsNavigationParameter 
                                                                                    ??= new ProductsViewModel.Parameter(
            title: "Мой Кешбэк",
            code: string.Empty, ProductsToLoad.ByCashbackAvailable, null, null);

        /// <summary>
        /// Stays true until the first OnResumed completes. While true, ResolveShowOnboardings never
        /// queues the onboarding.
        /// </summary>
        private bool _firstStart = true;
        /// <summary>
        /// Set once the onboarding has been triggered. Both Start and ResolveShowOnboardings check
        /// it, so the onboarding opens at most once.
        /// </summary>
        private bool _onboardingWasAddedToQueue = false;
        
        public bool IsEmployeeLayout => _userContext.Profile?.IsLanmerioEmployee ?? false;
        public string EmployeeNameText => _userContext.Profile?.FirstName ?? "";
        public string EmployeeDescriptionText => "Сотрудник компании Пример";

        string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => "";

        string IYandexMetricaScreenViewModel.ScreenName => "Loyalty";

        /// <summary>
        /// Shows progress for the whole method, including the awaited tooltip fetch and onboarding
        /// check, and restores Default at the end.
        /// </summary>
        public override async Task Start()
        {
            State = VisualState.InProgress;

            await base.Start();
            
            _adminContext.OnPropertyChanges(x => x.Promotions)
                .StartWith(_adminContext.Promotions)
                .Subscribe(_ =>
                {
                    var countNewMyOffers = _adminContext.CountOfNewMyOffers;
                    // Zero gives an empty string. Otherwise the suffix uses the singular ending
                    // when count % 10 is 1 and count % 100 is not 11. So 1 and 21 take the first
                    // ending, while 11 and 12 take the second.
                    NewOffersCountText = countNewMyOffers is 0 
                        ? string.Empty
                        : $"{countNewMyOffers} нов{(countNewMyOffers % 10 is 1 && countNewMyOffers % 100 is not 11 ? "ое" : "ых")}";
                })
                .AddTo(CloseDisposable);
            
            var tooltipsResult = await _tooltipsManager.GetTooltips();

            // The onboarding check is awaited after the tooltips are fetched. The flag stops a
            // second trigger if ResolveShowOnboardings already queued the onboarding.
            if (await _onboardingsManager.ShouldShowOnboardings(OnboardingPositionType.LoyaltyPage) && !_onboardingWasAddedToQueue)
            {
                OpenOnboardingsCommand.Trigger(new OnboardingsViewModel.Parameter(OnboardingPositionType.LoyaltyPage));
                _onboardingWasAddedToQueue = true;
            }

            if (tooltipsResult.IsSuccess)
            {
                // PriceChecker tooltips are always removed here.
                var tooltips = tooltipsResult.Value
                    .Where(t => t.Target != TooltipTargetType.PriceChecker)
                    .ToArray();
                
                // ExpressPoints tooltips are removed only when EPointsBalanceEnabled is explicitly
                // false. A null LoyaltyConfig or flag keeps them.
                if (_adminContext.AppConfig.LoyaltyConfig?.EPointsBalanceEnabled is false)
                {
                    tooltips = tooltips.Where(t => t.Target != TooltipTargetType.ExpressPoints).ToArray();
                }
                
                // The tooltip screen is requested only when at least one tooltip is left after
                // filtering.
                if (tooltips.Length > 0)
                {
                    _openTooltips.OnNext(new TooltipViewModel.Parameter(tooltips));
                }
            }

            State = VisualState.Default;
        }

        public void RunTask(Task task)
        {
            // Starts the task without awaiting it. SafeFireAndForget runs the async wrapper below,
            // which awaits the given task.
            RunTaskAsync(task).SafeFireAndForget();
        }

        private async Task RunTaskAsync(Task task)
        {
            await task;
        }

        private void OpenProfile()
        {
            // Link handler for SocialStatusHint. It sends whether the social status is confirmed,
            // and a null profile sends false.
            _navigateSocialStatus.OnNext(_userContext.Profile?.IsConfirmedSocialStatus ?? false);   
        }

        public void HideSocialStatusHint() => SocialStatusHintVisible = false;


        public void CashbackClicked()
        {
            AppAnalytics.Firebase.ButtonClick("loyalty_tap_on_cashback");
            AppAnalytics.AppMetrica.TapLoyaltyOnCashback();

            _openCashbackProducts.OnNext(CashbackProductsNavigationParameter);
        }

        public void PointsClicked()
        {
            AppAnalytics.Firebase.ButtonClick("loyality_tap_on_share_bonus");
            AppAnalytics.AppMetrica.TapLoyaltyOnShareBonus();

            _navigateToPointsTransfer.OnNext(Unit.Default);
        }

        public void AllOffersClicked()
        {
            AppAnalytics.Firebase.ButtonClick("loyality_tap_on_all_offers");
            AppAnalytics.AppMetrica.TapLoyaltyOnAllOffers();

            _myOffers.OnNext(Unit.Default);
        }

        public void OnBannerClicked(BannerItemViewModel bannerViewModel)
        {
            // Tracking runs first, so the reported position is the banner's index before it is
            // marked viewed and re-sorted.
            TrackBannerClick(bannerViewModel);

            _adminContext.SaveViewedMyOfferId(bannerViewModel.Id);

            // The clicked banner is now viewed, so this re-sort moves it behind the unviewed
            // banners.
            UpdateBannerListIfNeed();

            // Catalog banners open their deeplink, or do nothing when Deeplink is null. All other
            // kinds open promotion details by banner Id.
            if (bannerViewModel.PromotionKind == PromotionKind.Catalog)
            {
                if (bannerViewModel.Deeplink != null)
                {
                    _openDeeplink.OnNext(new Deeplink(bannerViewModel.Deeplink.Value, bannerViewModel.DeeplinkId ?? string.Empty));
                    
                }
            }
            else
            {
                _openPromotion.OnNext(new PromotionViewModel.Parameter(bannerViewModel.Id));
            }
        }

        private void TrackBannerClick(BannerItemViewModel bannerViewModel)
        {
            // The position is reported 1-based, so the first banner gives
            // "loyality_tap_on_banner1". A banner not in the list gives index -1 and suffix 0.
            var index = BannerList.IndexOf(bannerViewModel);
            var eventName = $"loyality_tap_on_banner{index + 1}";
            AppAnalytics.Firebase.ButtonClick(eventName);
            AppAnalytics.AppMetrica.PersonalOfferTapped(bannerViewModel.Id, bannerViewModel.Name, index + 1, this);
        }

        public void FaqClicked()
        {
            AppAnalytics.Firebase.ButtonClick("loyality_questions");

            _navigateFaq.OnNext(new FAQViewModel.Parameter(FAQType.Loyalty));
        }

        public void ContactUsClicked()
        {
            AppAnalytics.Firebase.ButtonClick("loyality_contact");

            _navigateContactUs.OnNext(new DynamicFeedbackViewModel.Parameter(FeedbackState.WithTopicAndCategory));
        }

        public void AddCardClicked()
        {
            AppAnalytics.Firebase.ButtonClick("loyality_add_plastic_card");

            OnReissuePlasticCardSelected();
        } 

        public void LoyaltyRulesClicked()
        {
            AppAnalytics.Firebase.ButtonClick("loyality_rules");
            // Employees get the employee loyalty policy page. Everyone else, including a null
            // profile, gets the general policy page.
            if (_userContext.Profile?.IsLanmerioEmployee ?? false)
            {
                _navigateRules.OnNext(new InfoPageViewModel.Parameter(InfoType.EmployeesLoyaltyPolicy));
            }
            else
            {
                _navigateRules.OnNext(new InfoPageViewModel.Parameter(InfoType.LoyaltyPolicy));
            }
        }

        public void OnPlayTap()
        {
            AppAnalytics.Firebase.NewYearGamePlay(NewYearGamePlayPosition.Loyalty, NewYearGamePlayType.Banner);

            _openNewYearGame.OnNext(Unit.Default);
        }

        public async Task OnRefresh()
        {
            // Loads the card and syncs the receive method at the same time, and continues only
            // after both have finished.
            await Task.WhenAll(LoyaltyCardViewModel.Load(), _ecomContext.SyncReceiveMethodQueued());

            RaisePropertyChanged(nameof(GiftPointsButton));
            RefreshDoneCommand.Trigger();
        }
        private void OnReissuePlasticCardSelected()
        {
            // A virtual card leads to the reattach flow with ReattachVirtual. Otherwise the
            // reissue options screen opens.
            if (LoyaltyUserContextHelpers.GetIsLoyaltyCardVirtual(_userContext))
            {
                _navigateToReattach.OnNext(new LoyaltyCardReattachPlasticCardNavigationParameter
                {
                    ReattachType = Enums.LoyaltyCardReattachType.ReattachVirtual
                });
            }
            else
            {
                _navigateToReissuePlasticOptions.OnNext(Unit.Default);
            }
        }

        private async Task LoadPromotions()
        {
            // Uses cached promotions (forceUpdate: false). On failure the method returns early and
            // BannerList keeps its previous items.
            var promotionsResult = await _adminContext.GetPromotions(forceUpdate: false);
            if (promotionsResult.IsFailure)
                return;
            
            // Keeps only promotions shown on the Loyalty position, then orders them unviewed first
            // and by earliest EndsOn, like UpdateBannerListIfNeed. Take(3) runs after sorting, so
            // the three kept are the first three in that order.
            BannerList.SetState(promotionsResult.Value
                .Where(b => b.Positions.Contains(Position.Loyalty))
                .Select(b => new BannerItemViewModel(b, _adminContext))
                .OrderBy(b => b.EndsOn)
                .OrderBy(b => b.IsViewed)
                .Take(3).ToList());
        }

        private void ResolveShowOnboardings(bool shouldShowOnboardings)
        {
            // Queues the onboarding only after the first resume, when the check says to show it,
            // and only if it was not already queued. Banners are re-sorted in every case.
            if (!_firstStart && shouldShowOnboardings && !_onboardingWasAddedToQueue)
            {
                OpenOnboardingsCommand.Trigger(new OnboardingsViewModel.Parameter(OnboardingPositionType.LoyaltyPage));
                _onboardingWasAddedToQueue = true;
            }

            UpdateBannerListIfNeed();
        }
    }
}
