/*
 * Runs the loyalty tab screen: it turns the view model's navigation commands into fragment
 * transactions, bottom sheets, queued popups or an external browser, and binds the tab's views to
 * view model state. Command subscriptions are made once in OnCreate and live for the fragment
 * instance, while view lookups and the EBinding are rebuilt in OnViewCreated and end with the view
 * lifecycle. A popup queue created in OnCreate is shared by tooltips, the Santa popup and
 * onboardings. That queue is paused and resumed from OnStart, OnStop and OnHiddenChanged, so
 * queued popups only advance while the tab is both started and not hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Common;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Deeplinks;
using Lanmerio.Android.DynamicFeedback;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.InfoPages;
using Lanmerio.Android.LoyaltyProgram.PointsTransfer;
using Lanmerio.Android.NewYearGame;
using Lanmerio.Android.Onboardings;
using Lanmerio.Android.Profile.SocialStatus;
using Lanmerio.Android.Promotions;
using Lanmerio.Android.Tooltips;
using Lanmerio.Common.AdminTool.Onboardings;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Common;
using Lanmerio.Common.Deeplinks;
using Lanmerio.Common.DynamicFeedback;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Home;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;
using Lanmerio.Common.NewYearGame;
using Lanmerio.Common.Promotions;
using Lanmerio.Common.Tooltips;
using EBind;
using Google.Android.Material.Button;
using Exception = System.Exception;

namespace Lanmerio.Android.LoyaltyProgram;

/// <summary>
/// Implementing IOnRefreshListener lets the swipe layout call back into this fragment; the refresh
/// starts in OnRefresh and the spinner is cleared when RefreshDoneCommand fires.
/// </summary>
internal sealed class LoyaltyTabFragment : BaseToolbarFragment<LoyaltyTabViewModel>, SwipeRefreshLayout.IOnRefreshListener
{
    /// <summary>
    /// Creates the dialog fragments (social status sheets, card reissue and reattach) so they get
    /// their dependencies from the factory rather than direct construction.
    /// </summary>
    private readonly FragmentFactory _fragmentFactory;
    /// <summary>
    /// Resolves links from OpenDeeplinkCommand, with this fragment passed as the navigation source.
    /// </summary>
    private readonly IDeeplinkManager _deeplinkManager;

    /// <summary>
    /// Set in OnViewCreated and null until then; later uses rely on the view already existing.
    /// </summary>
    private SwipeRefreshLayout? _swipeRefreshLayout;
    private RecyclerView? _bannersList;
    /// <summary>
    /// Marked non-null but only assigned in OnCreate; OnStart, OnStop and OnHiddenChanged depend on
    /// OnCreate having run first.
    /// </summary>
    private DroidPopupQueue _queueManager = null!;

    // New Year Events
    private ViewGroup? _newYearPlayViewLayout;
    /// <summary>
    /// Holds the animated form of the game banner; SetupGameView shows either this view or the
    /// image below, never both.
    /// </summary>
    private SkottieAnimationView? _newYearPlayView;
    private ImageView? _newYearPlayViewImage;

    protected override int LayoutId => Resource.Layout.LoyaltyTabFragment;

    public LoyaltyTabFragment(
        Func<Fragment, LoyaltyTabViewModel> newViewModel,
        FragmentFactory fragmentFactory,
        IDeeplinkManager deeplinkManager) : base(newViewModel)
    {
        _fragmentFactory = fragmentFactory;
        _deeplinkManager = deeplinkManager;
    }

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // These subscriptions sit in OnCreate with this fragment as owner, so they are made once
        // per fragment instance and are not duplicated when the view is destroyed and recreated.
        ViewModel
            .OpenTooltipsCommand
            .SafeSubscribe(OpenTooltips, this);

        ViewModel
            .NavigateToPointsTransferCommand
            .SafeSubscribe(OpenPointsTransfer, this);

        ViewModel
            .NavigateToSocialStatusCommand
            .SafeSubscribe(OpenSocialStatus, this);

        ViewModel
            .NavigateFAQCommand
            .SafeSubscribe(OpenFAQ, this);

        ViewModel
            .NavigateContactUsCommand
            .SafeSubscribe(OpenContactUsSheet, this);

        ViewModel
            .NavigateLoyaltyRulesCommand
            .SafeSubscribe(OpenLoyaltyRules, this);

        ViewModel
            .NavigateToReissuePlasticOptionsCommand
            .SafeSubscribe(OpenReissuePlasticOptions, this);

        ViewModel
            .OpenCashbackProducts
            .SafeSubscribe(OpenProducts, this);

        ViewModel
            .GoToReattachPlasticCardCommand
            .SafeSubscribe(param => OpenReattachCard(param), this);

        ViewModel
            .OpenMyOffersCommand
            .SafeSubscribe(OpenMyOffers, this);
        
        ViewModel
            .OpenPromotionDetailsCommand
            .SafeSubscribe(OpenPromotion, this);
        
        // Deeplink resolution returns a task, which is handed to ViewModel.RunTask instead of
        // being awaited inside the subscription.
        ViewModel
            .OpenDeeplinkCommand
            .SafeSubscribe(link => ViewModel.RunTask(_deeplinkManager.ResolveDeeplink(this, link)), this);
        
        ViewModel
            .OpenNewYearSantaPopup
            .SafeSubscribe(OpenNewYearSantaPopup, this);
        
        ViewModel
            .OpenNewYearGame
            .SafeSubscribe(OpenNewYearGame, this);

        ViewModel
            .OpenOnboardingsCommand
            .SafeSubscribe(OpenOnboardings, this);

        // The null-forgiving access assumes a refresh only completes after OnViewCreated has
        // assigned the swipe layout.
        ViewModel.RefreshDoneCommand.SafeSubscribe(_ => _swipeRefreshLayout!.Refreshing = false, this);

        ViewModel.LoyaltyCardViewModel.OpenPurchasesCommand
            .SafeSubscribe(p =>
            {
                // The analytics event is sent before navigating, so it is recorded even if the
                // purchases screen fails to open.
                global::Lanmerio.Common.Analytics.AppAnalytics.AppMetrica.TapLoyaltyOnScoreStatistic();
                NavigateTo<MyPurchasesFragment, MyPurchasesViewModel.Parameter>(p);
            }, this);

        ViewModel.LoyaltyCardViewModel.OpenPointsBurningCommand
            .SafeSubscribe(_ => NavigateTo<LoyaltyCardPointsExpirationFragment>(), this);

        // Stamp expiry opens in the system browser using a URL read from the card view model at
        // the moment of the tap.
        ViewModel.LoyaltyCardViewModel.OpenStampsBurningCommand
            .SafeSubscribe(_ => LaunchSystemBrowser(ViewModel.LoyaltyCardViewModel.MarksBurningUrl), this);

        // The code screen is told it was opened from the loyalty card section through its
        // navigation parameter.
        ViewModel.LoyaltyCardViewModel.OpenCodeCommand
            .SafeSubscribe(_ => Show<LoyaltyCardPdf417LandscapeFragment,
                    LoyaltyCardQrPreviewViewModel.Parameter>(new LoyaltyCardQrPreviewViewModel.Parameter(
                    LoyaltyCardQrPreviewViewModel.OpenedFrom.LoyaltyCardSection)),
                this);

        // The queue is created after all subscriptions, but before any lifecycle callback that
        // pauses or resumes it; its OnCreate result is disposed when the fragment is destroyed.
        _queueManager = DroidPopupQueue.CreateFor(this);

        _queueManager.OnCreate(ParentFragmentManager)
            .AutoDisposeOnDestroy(this);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // Find views

        _swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeContainer);

        // RequireView is used for views the screen cannot work without, while the other lookups
        // use FindViewById; the card view also needs this fragment as its parent for its own
        // navigation.
        var loyaltyCardInfo = view.RequireView<LoyaltyCardView>(Resource.Id.loyaltyCardInfo);
        loyaltyCardInfo.SetParentFragment(this);

        var socialStatusSnack = view.FindViewById<SnackView>(Resource.Id.socialStatusSnack);

        var buttonsWrapper = view.FindViewById(Resource.Id.linearLayout);

        var cashbackButton = view.FindViewById<MaterialButton>(Resource.Id.cashbackButton);
        var pointsButton = view.FindViewById<MaterialButton>(Resource.Id.pointsButton);

        var offersCounter = view.FindViewById<ConstraintLayout>(Resource.Id.offersCounter);

        var offersCounterText = view.FindViewById<TextView>(Resource.Id.offersCounterText);

        var seeAllOffersBtn = view.FindViewById<TextView>(Resource.Id.seeAllOffersBtn);

        _bannersList = view.FindViewById<RecyclerView>(Resource.Id.banners);

        var faqBtnView = view.FindViewById<NavigationCellView>(Resource.Id.navigationFaq);
        var contactUsBtnView = view.FindViewById<NavigationCellView>(Resource.Id.navigationContacts);
        var addCardBtnView = view.FindViewById<NavigationCellView>(Resource.Id.navigationAddCard);
        var rulesBtnView = view.FindViewById<NavigationCellView>(Resource.Id.navigationRules);

        // New Year events

        _newYearPlayViewLayout = view.RequireView<ViewGroup>(Resource.Id.newYearPlayLayout);

        _newYearPlayView = view.RequireView<SkottieAnimationView>(Resource.Id.newYearPlayView);

        _newYearPlayViewImage = view.RequireView<ImageView>(Resource.Id.newYearPlayViewImage);

        // View groups

        var viewSwitch = new VisibilitySwitch.VisibilitySwitch<VisualState>(ViewModel.State)
        {
            { VisualState.Normal, _swipeRefreshLayout },
            { VisualState.Error, buttonsWrapper }
        };

        // Bind view model

        loyaltyCardInfo.Bind(ViewModel.LoyaltyCardViewModel, ViewLifecycleOwner);

        // Actions

        _swipeRefreshLayout.SetColorSchemeResources(Resource.Color.theme_accent);
        // Pulling down calls the explicit OnRefresh implementation below.
        _swipeRefreshLayout.SetOnRefreshListener(this);

        // Button captions are assigned once here and do not follow later view model changes.
        faqBtnView.Text = ViewModel.FAQButton;
        contactUsBtnView.Text = ViewModel.ContactsButton;
        addCardBtnView.Text = ViewModel.AddCardButton;
        rulesBtnView.Text = ViewModel.RulesButton;

        // Game banner settings are read once per view creation, not bound, so changes need the
        // view to be rebuilt.
        SetupGameView();

        // The hint text is added only when visible at creation; its later visibility is driven by
        // the binding.
        if (ViewModel.SocialStatusHintVisible)
        {
            socialStatusSnack.AddLinkedText(ViewModel.SocialStatusHint);
        }

        // Binding

        var binding = new EBinding
        {
            EqualityFlag.OneWay,
            () => viewSwitch.State == ViewModel.State,
            () => ToolbarTitle == ViewModel.Title,
            () => socialStatusSnack.Visibility == Converter.BoolToVisible(ViewModel.SocialStatusHintVisible),
            () => cashbackButton.Text == ViewModel.MyCashbackText,
            () => pointsButton.Text == ViewModel.GiftPointsButton,
            () => SetupBannersList(ViewModel.BannerList),
            () => offersCounter.Visibility ==
                  Converter.BoolToVisible(!String.IsNullOrEmpty(ViewModel.NewOffersCountText)),
            () => offersCounterText.Text == ViewModel.NewOffersCountText,
            { cashbackButton, nameof(cashbackButton.Click), ViewModel.CashbackClicked },
            { pointsButton, nameof(pointsButton.Click), ViewModel.PointsClicked },
            { socialStatusSnack, nameof(socialStatusSnack.CloseClicked), ViewModel.HideSocialStatusHint },
            { seeAllOffersBtn, nameof(seeAllOffersBtn.Click), ViewModel.AllOffersClicked },
            { faqBtnView, nameof(faqBtnView.Click), ViewModel.FaqClicked },
            { contactUsBtnView, nameof(contactUsBtnView.Click), ViewModel.ContactUsClicked },
            { addCardBtnView, nameof(addCardBtnView.Click), ViewModel.AddCardClicked },
            { rulesBtnView, nameof(rulesBtnView.Click), ViewModel.LoyaltyRulesClicked },
            { _newYearPlayView, nameof(_newYearPlayView.Click), ViewModel.OnPlayTap },
            { _newYearPlayViewImage, nameof(_newYearPlayViewImage.Click), ViewModel.OnPlayTap }
        };

        // The binding switches between the swipe layout (Normal state) and the buttons wrapper
        // (Error state), mirrors title, texts and counters, wires clicks to view model commands,
        // and is disposed with the view lifecycle rather than the fragment.
        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// A hidden tab keeps its queue paused even when started; for example, after another screen
    /// hides this tab, returning to the app must not show tooltips behind that screen.
    /// </summary>
    public override void OnStart()
    {
        base.OnStart();

        if (!IsHidden)
        {
            ResumeQueueManager();
        }
    }

    /// <summary>
    /// If the tab is already hidden, OnHiddenChanged has paused the queue, so it is not paused
    /// twice.
    /// </summary>
    public override void OnStop()
    {
        base.OnStop();

        if (!IsHidden)
            _queueManager.OnPause();
    }

    /// <summary>
    /// Hiding happens when the navigation methods below hide this tab and add another screen;
    /// popping that back stack entry shows the tab again and resumes the queue.
    /// </summary>
    public override void OnHiddenChanged(bool hidden)
    {
        base.OnHiddenChanged(hidden);

        if (hidden)
        {
            _queueManager.OnPause();
        }
        else
        {
            ResumeQueueManager();
        }
    }

    private void ResumeQueueManager()
    {
        _queueManager.OnResume();
    }

    /// <summary>
    /// Picks the confirmed or unconfirmed sheet from the flag and shows it on the child fragment
    /// manager, unlike the reissue and reattach dialogs, which use the parent and activity
    /// managers.
    /// </summary>
    private void OpenSocialStatus(bool isConfirmedStatus)
    {
        BaseBottomSheetDialogFragment fragment = null;
        
        if (isConfirmedStatus)
        {
            fragment = _fragmentFactory.Instantiate<ConfirmedSocialStatusFragment>();
        }
        else
        {
            fragment = _fragmentFactory.Instantiate<UnconfirmedSocialStatusFragment>();
        }

        fragment.Show(ChildFragmentManager, null);
    }

    /// <summary>
    /// Same hide-and-add pattern as the other screens, but the back stack entry is named, so
    /// FragmentManager can pop the whole transfer flow back to this point by that name.
    /// </summary>
    private void OpenPointsTransfer(Unit obj)
    {
        var transaction = ParentFragmentManager.BeginTransaction();
        transaction
            .Hide(this)
            .Add<LoyaltyPointsTransferOptionsFragment>(this);

        transaction.AddToBackStack("LoyaltyTransferFlowBackstack");

        transaction.Commit();
    }

    /// <summary>
    /// Hiding this fragment instead of replacing it keeps its view and state, and the back stack
    /// entry lets Back remove the added page and show this tab again.
    /// </summary>
    private void OpenLoyaltyRules(InfoPageViewModel.Parameter obj)
    {
        ParentFragmentManager.BeginTransaction()
            .Hide(this)
            .Add<InfoPageFragment>(this, obj.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    private void OpenContactUsSheet(DynamicFeedbackViewModel.Parameter parameter)
    {
        ParentFragmentManager.BeginTransaction()
            .Hide(this)
            .Add<DynamicFeedbackFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    private void OpenProducts(ProductsViewModel.Parameter parameter)
    {
        ParentFragmentManager.BeginTransaction()
            .Hide(this)
            .Add<ProductsFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    private void OpenFAQ(FAQViewModel.Parameter parameter)
    {
        ParentFragmentManager.BeginTransaction()
            .Hide(this)
            .Add<FAQFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }
    
    private void OpenReissuePlasticOptions(Unit obj)
    {
        var fragment = _fragmentFactory.Instantiate<LoyaltyCardReissueOptionsFragment>();
        fragment.Show(ParentFragmentManager, null);
    }

    /// <summary>
    /// Arguments are set before Show so the dialog has its parameter when it is created; it is
    /// shown on the activity's manager rather than this tab's parent.
    /// </summary>
    private void OpenReattachCard(LoyaltyCardReattachPlasticCardNavigationParameter parameter)
    {
        var fragment = _fragmentFactory.Instantiate<LoyaltyCardReattachPlasticFragment>();
        fragment.Arguments = parameter.ToNavBundle();
        fragment.Show(RequireActivity().SupportFragmentManager, null);
    }

    /// <summary>
    /// Needs no parameter, so the offers screen is added without a navigation bundle.
    /// </summary>
    private void OpenMyOffers(Unit obj)
    {
        ParentFragmentManager.BeginTransaction()
            .Hide(this)
            .Add<MyOffersFragment>(this)
            .AddToBackStack(null)
            .Commit();
    }
    
    private void OpenPromotion(PromotionViewModel.Parameter parameter)
    {
        ParentFragmentManager.BeginTransaction()
            .Hide(this)
            .Add<PromotionFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    /// <summary>
    /// Called from the view binding with the current list; each call builds a fresh adapter over
    /// that list and replaces the previous one. Nested scrolling is turned off so the list moves
    /// with the outer scrolling container instead of scrolling on its own.
    /// </summary>
    private void SetupBannersList(IReadOnlyList<BannerItemViewModel> banners)
    {
        var data = banners;

        var adapter = new ObservableRecyclerAdapter<BannerItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.CellBanner,
            DataSource = data,
            BindViewHolderDelegate = OnBindBannerInList,
            ClickCallback = OnBannerClicked
        };
        _bannersList!.SetAdapter(adapter);
        _bannersList.NestedScrollingEnabled = false;
    }

    /// <summary>
    /// Only the item's view model is used; the holder and position are ignored.
    /// </summary>
    private void OnBannerClicked(CachingViewHolder vh, BannerItemViewModel vm, int pos)
    {
        ViewModel.OnBannerClicked(vm);
    }

    /// <summary>
    /// The per-item binding is added to the disposable supplied for this bind, so its lifetime is
    /// managed by the adapter; the new-item indicator stays visible while the banner is not yet
    /// viewed.
    /// </summary>
    private void OnBindBannerInList(CachingViewHolder holder, BannerItemViewModel entry, int position,
        CompositeDisposable disposable)
    {
        holder.FindCachedView<ImageView>(Resource.Id.bannersImage)!.FromUrl(entry.ImageUrl);
        holder.FindCachedView<TextView>(Resource.Id.bannersTitle)!.SetText(entry.Name, TextView.BufferType.Normal);
        holder.FindCachedView<TextView>(Resource.Id.bannersTime)!.SetText(entry.TimePeriod, TextView.BufferType.Normal);
        var indicator = holder.FindCachedView<FrameLayout>(Resource.Id.offersCounter)!;

        new EBinding
            {
                () => indicator.Visibility == Converter.BoolToVisible(!entry.IsViewed)
            }
            .AddTo(disposable);
    }

    /// <summary>
    /// The view model's parameter is passed unchanged to the queue together with the built target
    /// list.
    /// </summary>
    private void OpenTooltips(TooltipViewModel.Parameter parameter)
    {
        // Every target scrolls the loyalty card view into place. The tooltip is queued, not shown
        // at once, so it waits its turn behind any other popups.
        new TooltipBuilder()
            .AddView(Resource.Id.loyaltyCardInfoLayout, TooltipTargetType.Top, scrollTargetId: Resource.Id.loyaltyCardInfo)
            .AddView(Resource.Id.cashbackButton, TooltipTargetType.BottomLeft, -8f,
                scrollTargetId: Resource.Id.loyaltyCardInfo)
            .AddView(Resource.Id.profilePointsButton, TooltipTargetType.BottomRight, -8f,
                scrollTargetId: Resource.Id.loyaltyCardInfo)
            .AddView(Resource.Id.navigationCashback, TooltipTargetType.TopLeft, -8f,
                scrollTargetId: Resource.Id.loyaltyCardInfo)
            .AddView(Resource.Id.myCashbackGiftsPoints, TooltipTargetType.TopRight,
                -8f,
                scrollTargetId: Resource.Id.loyaltyCardInfo)
            .AddView(Resource.Id.myCashbackGiftsTitle, TooltipTargetType.Bottom, -8f,
                scrollTargetId: Resource.Id.loyaltyCardInfo)
            .SetScrollView(Resource.Id.myCashbackGiftsBaseLayout)
            .SetTargetView(Resource.Id.myCashbackGiftsBaseLayout)
            .ShowInQueue(_queueManager, parameter);
    }

    /// <summary>
    /// Explicit interface implementation keeps OnRefresh off the fragment's public surface; the
    /// spinner is stopped later by RefreshDoneCommand.
    /// </summary>
    void SwipeRefreshLayout.IOnRefreshListener.OnRefresh()
    {
        ViewModel.RefreshCommand.Trigger();
    }

    /// <summary>
    /// Unlike the other screens, this hides the first fragment in the activity's own manager, not
    /// this tab, and adds the game relative to it; First throws if that manager holds no fragments.
    /// </summary>
    private void OpenNewYearGame(Unit _)
    {
        var parent = Activity.SupportFragmentManager.Fragments.First();

        Activity.SupportFragmentManager.BeginTransaction()
            .Hide(parent)
            .Add<NewYearGameFragment>(parent)
            .AddToBackStack(null)
            .Commit();
    }
    /// <summary>
    /// Shown through the popup queue so it waits behind any popup already showing and only advances
    /// while the queue is resumed.
    /// </summary>
    private void OpenNewYearSantaPopup(SantaPopupDialogViewModel.Parameter parameter)
    {
        _queueManager.Show<SantaPopupDialogFragment>(parameter);
    }
    
    /// <summary>
    /// Onboardings receive a navigation bundle, whereas the Santa popup receives its parameter
    /// object directly.
    /// </summary>
    private void OpenOnboardings(OnboardingsViewModel.Parameter parameter)
    {
        _queueManager.Show<OnboardingsFragment>(parameter.ToNavBundle());
    }
    
    /// <summary>
    /// Example: enabled with an empty or whitespace image URL loads the animation under a fixed
    /// cache key and makes the image Invisible; a non-empty URL shows the image instead. Invisible
    /// keeps the hidden view's space in the layout. When disabled, only the outer layout is hidden
    /// and the method returns before touching either child.
    /// </summary>
    private void SetupGameView()
    {
        _newYearPlayViewLayout.Visibility = ViewModel.GameBannerEnabled.ToVisibility();

        if (!ViewModel.GameBannerEnabled) return;

        if (String.IsNullOrWhiteSpace(ViewModel.GameBannerImageUrl))
        {
            _newYearPlayView!.FromUrl(ViewModel.GameBannerAnimationUrl, cacheKey: "game_banner_lottie_animation");
            _newYearPlayView.Visibility = ViewStates.Visible;
            _newYearPlayViewImage!.Visibility = ViewStates.Invisible;
        }
        else
        {
            _newYearPlayViewImage!.FromUrl(ViewModel.GameBannerImageUrl);
            _newYearPlayViewImage.Visibility = ViewStates.Visible;
            _newYearPlayView!.Visibility = ViewStates.Invisible;
        }
    }
}
