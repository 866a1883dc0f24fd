/*
 * Builds the profile screen and turns view-model commands into screen changes. In OnCreate the
 * fragment subscribes a handler to each navigation command on its view model. In OnViewCreated it
 * looks up the views, assigns their fixed labels once, and sets up a one-way binding that keeps
 * names, counters and visibility in step with the view model. The same binding sends cell clicks
 * to view-model handlers, or triggers a command directly. Most navigation handlers hide this
 * fragment and add the target on the parent fragment manager's back stack; a few show a bottom
 * sheet instead. The binding and the touch handler are disposed with the view lifecycle, while the
 * command subscriptions are made once per fragment instance.
 */
using System;
using System.Reactive;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Analytics;
using Lanmerio.Android.LanmerioPay;
using Lanmerio.Android.Authorization;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls;
using Lanmerio.Android.DeveloperMenu;
using Lanmerio.Android.Drive;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.InfoPages;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Android.Profile.Favorites;
using Lanmerio.Android.Profile.GiftCards;
using Lanmerio.Android.Profile.Orders;
using Lanmerio.Android.Profile.SafeEntrance;
using Lanmerio.Android.Profile.SalesAndNews;
using Lanmerio.Android.Profile.WaitList;
using Lanmerio.Android.Profile.SocialStatus;
using Lanmerio.Android.Profile.Stores;
using Lanmerio.Android.Profile.UserCards;
using Lanmerio.Android.SupportChat;
using EBind;
using Google.Android.Material.BottomSheet;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;
using Lanmerio.Common.Profile;
using VisibilitySwitch;

namespace Lanmerio.Android.Profile
{
    internal partial class ProfileFragment : BaseFragment<ProfileViewModel>
    {
        /// <summary>
        /// Factory passed in through the constructor. In this class it is used only to create the
        /// two social-status bottom sheets.
        /// </summary>
        private readonly FragmentFactory _fragmentFactory;

        /// <summary>
        /// The view-model creation delegate goes to the base class; the factory is kept for
        /// NavigateToSocialStatus.
        /// </summary>
        public ProfileFragment(Func<Fragment, ProfileViewModel> newViewModel, FragmentFactory fragmentFactory) : base(newViewModel)
        {
            _fragmentFactory = fragmentFactory;
        }

        /// <summary>
        /// Layout whose views OnViewCreated looks up by id; a view missing from it makes the later
        /// property assignments fail.
        /// </summary>
        protected override int LayoutId => Resource.Layout.fragment_profile;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscriptions are made here, not in OnViewCreated, so each command gets one handler
            // per fragment instance even when the view is recreated. This fragment is passed as
            // the second argument of every call. Commands whose payload is not needed are adapted
            // with lambdas that drop the argument.
            ViewModel.NavigateToSafeEntranceCommand.SafeSubscribe(NavigateToSafeEntranceMenu, this);
            ViewModel.NavigateToUserDataCommand.SafeSubscribe(NavigateToUserData, this);
            ViewModel.NavigateToUserOrdersCommand.SafeSubscribe(NavigateToUserOrders, this);
            ViewModel.NavigateToUserFavoritesCommand.SafeSubscribe(NavigateToUserFavorites, this);
            ViewModel.NavigateToUserWaitListCommand.SafeSubscribe(_ => NavigateTo<WaitListFragment>(), this);
            ViewModel.NavigateToGiftCardsCommand.SafeSubscribe(_ => NavigateToGiftCards(), this);
            ViewModel.NavigateToUserCarsCommand.SafeSubscribe(NavigateToUserCars, this);
            ViewModel.NavigateToUserAddressesCommand.SafeSubscribe(NavigateToUserAddresses, this);
            ViewModel.NavigateToUserCardsCommand.SafeSubscribe(NavigateToUserCards, this);
            ViewModel.NavigateToUserSubscriptionsCommand.SafeSubscribe(NavigateToUserSubscriptions, this);
            ViewModel.NavigateToStoresCommand.SafeSubscribe(NavigateToStores, this);
            ViewModel.NavigateToInfoPagesCommand.SafeSubscribe(NavigateToInfoPages, this);
            ViewModel.NavigateToInfoPageCommand.SafeSubscribe(NavigateToInfoPage, this);
            ViewModel.NavigateToSalesAndNewsCommand.SafeSubscribe(_ => NavigateTo<SalesAndNewsFragment>(), this);
            ViewModel.NavigateToFAQCommand.SafeSubscribe(NavigateToFAQ, this);
            ViewModel.NavigateToTutorialsCommand.SafeSubscribe(NavigateToTutorials, this);
            ViewModel.NavigateToDevMenuCommand.SafeSubscribe(NavigateToDevMenu, this);
            // The purchase-history command carries a MyPurchasesViewModel.Parameter, which is
            // handed unchanged to the generic NavigateTo overload.
            ViewModel.NavigateToPurchaseHistoryCommand.SafeSubscribe(p => NavigateTo<MyPurchasesFragment, MyPurchasesViewModel.Parameter>(p), this);
            // This command carries a bool, which picks between the confirmed and unconfirmed
            // social-status sheets.
            ViewModel.NavigateToSocialStatusCommand.SafeSubscribe(NavigateToSocialStatus, this);
            ViewModel.NavigateToLanmerioPayCommand.SafeSubscribe(NavigateToLanmerioPay, this);
            ViewModel.NavigateToChatCommand.SafeSubscribe(NavigateToChat, this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // These two containers are swapped by the visibility switch below. Unauthorized maps
            // to container and Authorized maps to containerLogin.
            var container = view.FindViewById(Resource.Id.container);
            var containerLogin = view.FindViewById(Resource.Id.containerLogin);

            var authorizationButton = view.FindViewById(Resource.Id.authorization_button);
            var versionTextView = view.FindViewById<TextView>(Resource.Id.versionTextView);
            var authorizedUserName = view.FindViewById<TextView>(Resource.Id.authorizedUserName);
            var muidTextView = view.FindViewById<TextView>(Resource.Id.muidTextView);
            var dataSection = view.FindViewById(Resource.Id.dataSection);
            var helpSectionHeader = view.FindViewById<TextView>(Resource.Id.help_section_header_text);
            var feedbackSectionHeader = view.FindViewById<TextView>(Resource.Id.feedback_section_header_text);
            var documentsSection = view.FindViewById(Resource.Id.documentsSection);
            var documentsView = view.FindViewById<NavigationCellView>(Resource.Id.documentsView);

            var userDataView = view.FindViewById<NavigationCellView>(Resource.Id.userDataView);
            var userOrdersView = view.FindViewById<NavigationCellView>(Resource.Id.userOrdersView);
            var userFavoritesView = view.FindViewById<NavigationCellView>(Resource.Id.userFavoritesView);
            var userWaitListView = view.FindViewById<NavigationCellView>(Resource.Id.userWaitListView);
            // noticeFlag and noticeFlagText are looked up inside the wait-list cell, not the whole
            // view. The feedback chat cell reuses the same ids and gets its own flag views below.
            var productsCountInWaitListView = userWaitListView.FindViewById<LinearLayout>(Resource.Id.noticeFlag)!;
            var productsCountInWaitListText = userWaitListView.FindViewById<TextView>(Resource.Id.noticeFlagText)!;
            var userGiftCardsView = view.RequireView<NavigationCellView>(Resource.Id.userGiftCardsView);
            var salesAndNewsView = view.RequireView<NavigationCellView>(Resource.Id.salesAndNewsView);
            var userCarsView = view.FindViewById<NavigationCellView>(Resource.Id.userCarsView);
            var socialStatusView = view.FindViewById<NavigationCellView>(Resource.Id.socialStatusView);
            var lanmerioPayView = view.FindViewById<NavigationCellView>(Resource.Id.lanmerioPayView);
            var uICellSafeEntrance = view.FindViewById<NavigationCellView>(Resource.Id.userSafeEntranceView);
            var uICellStore = view.FindViewById<NavigationCellView>(Resource.Id.storeView);
            var aboutDeliveryView = view.FindViewById<NavigationCellView>(Resource.Id.aboutDeliveryView);
            var aboutRefundView = view.FindViewById<NavigationCellView>(Resource.Id.aboutRefundView);
            var aboutVacancyView = view.FindViewById<NavigationCellView>(Resource.Id.aboutVacancyView);
            var helpFAQView = view.FindViewById<NavigationCellView>(Resource.Id.helpFAQView);
            var helpTutorialsView = view.FindViewById<NavigationCellView>(Resource.Id.helpTutorialsView);
            var feedbackCallView = view.FindViewById<NavigationCellView>(Resource.Id.feedbackCallView);
            var feedbackChatView = view.RequireView<NavigationCellView>(Resource.Id.feedbackChatView);
            var feedbackUnreadView = feedbackChatView.FindViewById<LinearLayout>(Resource.Id.noticeFlag)!;
            var feedbackUnreadText = feedbackChatView.FindViewById<TextView>(Resource.Id.noticeFlagText)!;
            var purchaseView = view.FindViewById<NavigationCellView>(Resource.Id.purchaseView);
            var userCardsView = view.FindViewById<NavigationCellView>(Resource.Id.userCardsView);

            // These labels are set once, when the view is created. Later changes to these
            // view-model texts do not reach the screen, unlike the values in the binding below.
            helpSectionHeader.Text = ViewModel.HelpSectionHeaderText;
            feedbackSectionHeader.Text = ViewModel.FeedbackSectionHeaderText;
            userDataView.Text = ViewModel.UserDataText;
            userOrdersView.Text = ViewModel.UserOrdersText;
            userFavoritesView.Text = ViewModel.UserFavoritesText;
            userWaitListView.Text = ViewModel.UserWaitListText;
            userGiftCardsView.Text = ViewModel.UserGiftCardsText;
            salesAndNewsView.Text = ViewModel.SalesAndNewsText;
            userCarsView.Text = ViewModel.UserCarsText;
            lanmerioPayView.Text = ViewModel.LanmerioPayText;
            uICellStore.Text = ViewModel.AboutStoresText;
            aboutDeliveryView.Text = ViewModel.AboutDeliveryText;
            aboutRefundView.Text = ViewModel.AboutRefundText;
            helpFAQView.Text = ViewModel.HelpFAQText;
            helpTutorialsView.Text = ViewModel.HelpTutorialsText;
            feedbackCallView.Text = ViewModel.FeedbackCallText;
            feedbackChatView.Text = ViewModel.FeedbackChatText;
            documentsView.Text = ViewModel.DocumentsText;
            uICellSafeEntrance.Text = ViewModel.SafeEntranceText;
            purchaseView.Text = ViewModel.LoyaltyPurchaseHistoryText;
            socialStatusView.Text = ViewModel.SocialStatusText;
            aboutVacancyView.Text = ViewModel.AboutVacancyText;
            userCardsView.Text = ViewModel.UserCardsText;

            // The switch starts from the current ViewModel.State. Afterwards it is driven by the
            // binding's SwitchState call, so only the container mapped to the active state is
            // shown.
            var visibilitySwitch = new VisibilitySwitch<ProfileViewModel.VisualState>(ViewModel.State)
            {
                {ProfileViewModel.VisualState.Unauthorized, container},
                {ProfileViewModel.VisualState.Authorized, containerLogin},
            };

            // Down and Up are sent to the view model as separate calls. Any other action, such as
            // Move or Cancel, is ignored. The null-forgiving operator assumes every touch event
            // carries a MotionEvent.
            EventHandler<View.TouchEventArgs> onVersionTouch = (s, a) =>
            {
                if (a.Event!.Action == MotionEventActions.Down)
                {
                    ViewModel.OnVersionDown();
                }

                if (a.Event.Action == MotionEventActions.Up)
                {
                    ViewModel.OnVersionUp();
                }
            };
            // The handler is wrapped together with a lambda that removes it from Touch. The
            // wrapper is registered for disposal with ViewLifecycleOwner, so the handler is
            // removed along with this view rather than with the fragment.
            versionTextView.Touch += new DisposableDelegate<EventHandler<View.TouchEventArgs>>(onVersionTouch, d => versionTextView.Touch -= d)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            // OneWay means values flow only from the view model to the views. Each equality
            // expression assigns its right side to the view property on the left. Counters are
            // shown as text, and their badge is hidden when the count is zero. For example,
            // UnreadMessageCount 3 shows the flag with "3", while 0 sets the text to "0" but hides
            // the flag. Entries written as view, event name and lambda attach that lambda to the
            // named event. Gift cards and sales trigger their commands directly; the other cells
            // go through view-model methods.
            var binding = new EBinding
            {
                EqualityFlag.OneWay,
                () => visibilitySwitch.SwitchState(ViewModel.State),
                () => authorizedUserName.Text == ViewModel.UserName,
                () => versionTextView.Text == ViewModel.AppVersion,
                () => muidTextView.Text == ViewModel.UserMuid,
                () => feedbackUnreadText.Text == ViewModel.UnreadMessageCount.ToString(),
                () => productsCountInWaitListText.Text == ViewModel.ProductsCountInWaitList.ToString(),
                () => userCarsView.Visibility == ViewModel.IsCarsViewVisible.BoolToVisible(),
                () => socialStatusView.Visibility == ViewModel.IsSocialStatusViewVisible.BoolToVisible(),
                () => aboutDeliveryView.Visibility == ViewModel.IsPaymentAndDeliveryVisible.BoolToVisible(),
                () => aboutRefundView.Visibility == ViewModel.IsRefundAndExchangeVisible.BoolToVisible(),
                () => documentsSection.Visibility == ViewModel.IsDocumentsVisible.BoolToVisible(),
                () => lanmerioPayView.Visibility == ViewModel.IsLanmerioPayVisible.BoolToVisible(),
                () => feedbackUnreadView.Visibility == (ViewModel.UnreadMessageCount != 0).BoolToVisible(),
                () => productsCountInWaitListView.Visibility == (ViewModel.ProductsCountInWaitList != 0).BoolToVisible(),
                () => userGiftCardsView.Visibility == ViewModel.IsGiftCardsVisible.BoolToVisible(),
                () => feedbackChatView.Visibility == ViewModel.IsChatEnabled.ToVisibility(),
                { userDataView, nameof(userDataView.Click), () => ViewModel.OnModifyClick() },
                { userOrdersView, nameof(userOrdersView.Click), () => ViewModel.OnUserOrdersClick() },
                { userFavoritesView, nameof(userFavoritesView.Click), () => ViewModel.OnUserFavoritesClick() },
                { userWaitListView, nameof(userWaitListView.Click), () => ViewModel.OnUserWaitListClick() },
                { userGiftCardsView, nameof(userGiftCardsView.Click), () => ViewModel.NavigateToGiftCardsCommand.Trigger() },
                { salesAndNewsView, nameof(salesAndNewsView.Click), () => ViewModel.NavigateToSalesAndNewsCommand.Trigger() },
                { userCarsView, nameof(userCarsView.Click), () => ViewModel.OnUserCarsClick() },
                { lanmerioPayView, nameof(lanmerioPayView.Click), () => ViewModel.OnLanmerioPayClick() },
                { uICellStore, nameof(uICellStore.Click), () => ViewModel.OnStoresClick() },
                { aboutDeliveryView, nameof(aboutDeliveryView.Click), () => ViewModel.OnNavigateToPaymentAndDelivery() },
                { aboutRefundView, nameof(aboutRefundView.Click), () => ViewModel.OnNavigateToExchangeAndRefund() },
                { aboutVacancyView, nameof(aboutVacancyView.Click), () => ViewModel.OnNavigateToVacancy() },
                { documentsView, nameof(documentsView.Click), () => ViewModel.OnNavigateToDocuments() },
                { uICellSafeEntrance, nameof(uICellSafeEntrance.Click), () => ViewModel.OnNavigateToSafeEntranceClick() },
                { helpFAQView, nameof(helpFAQView.Click), () => ViewModel.OnFAQClick() },
                { helpTutorialsView, nameof(helpTutorialsView.Click), () => ViewModel.OnTutorialsClick() },
                { feedbackCallView, nameof(feedbackCallView.Click), () => ViewModel.OnFeedbackCallClick() },
                { feedbackChatView, nameof(feedbackChatView.Click), () => ViewModel.OnFeedbackChatClick() },
                { socialStatusView, nameof(socialStatusView.Click), () => ViewModel.OnSocialStatusClick() },
                { purchaseView, nameof(purchaseView.Click), () => ViewModel.OnPurchaseHistoryClick() },
                { userCardsView, nameof(userCardsView.Click), () => ViewModel.OnUserCardsClick() },
            };
            // The binding, with its click handlers, is released when the view lifecycle ends. A
            // recreated view then builds a new binding against the new views.
            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        private void NavigateToChat(Unit _)
        {
            NavigateTo<ChatFragment>(true);
        }

        /// <summary>
        /// Hiding this fragment keeps its view and state while the target is added on top. Because
        /// the transaction is on the back stack, pressing back removes the added fragment and shows
        /// the profile again. Most handlers below follow this pattern and differ in the target
        /// type, the bundle and whether requestCode is passed.
        /// </summary>
        private void NavigateToSafeEntranceMenu(Unit unit)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<SafeEntranceFragment>(this, requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// Unlike most targets here, this one is added without a requestCode.
        /// </summary>
        private void NavigateToUserCars(Unit _)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<UserCarsFragment>(this)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// The delivery addresses are kept in the address choice sheet, opened on delivery.
        /// </summary>
        private void NavigateToUserAddresses(Unit _)
        {
            // The fragment is created through the parent manager's factory rather than
            // _fragmentFactory. It gets a bundle fixing the receiving method to Delivery and is
            // shown as a dialog, with no hide and no back-stack entry.
            var fragment = ParentFragmentManager.FragmentFactory.Instantiate<Lanmerio.Android.Ecom.AddressStoreSelection.AddressFragment>();
            fragment.Arguments = new Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels.AddressViewModel.Parameter(
                Lanmerio.Common.Ecom.AddressStoreSelection.ReceivingMethod.Delivery).ToNavBundle();
            fragment.Show(ParentFragmentManager, null);
        }

        private void NavigateToUserData(Unit unit)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<UserDataFragment>(this, requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        private void NavigateToUserSubscriptions(Unit _)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<SubscriptionsFragment>(this, requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        private void NavigateToLanmerioPay(Unit obj)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<LanmerioPayFragment>(this, requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        private void NavigateToUserCards(Unit unit)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<UserCardsFragment>(this, requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        private void NavigateToUserOrders(Unit unit)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<OrdersFragment>(this, requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        private void NavigateToUserFavorites(Unit unit)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<FavoritesFragment>(this, requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// Called through a lambda that drops the command's payload; like the user cars screen, it
        /// is added without a requestCode.
        /// </summary>
        private void NavigateToGiftCards()
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<GiftCardsFragment>(this)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// The sheet is created with the injected factory. true gives the confirmed-status sheet
        /// and false the unconfirmed one.
        /// </summary>
        private void NavigateToSocialStatus(bool isConfirmedStatus)
        {
            // The null! placeholder only satisfies definite assignment, since both branches below
            // assign a fragment.
            BaseBottomSheetDialogFragment socialFragment = null!;

            if (isConfirmedStatus)
            {
                socialFragment = _fragmentFactory.Instantiate<ConfirmedSocialStatusFragment>();
            }
            else
            {
                socialFragment = _fragmentFactory.Instantiate<UnconfirmedSocialStatusFragment>();
            }

            // The sheet is shown on the activity's support fragment manager, not
            // ParentFragmentManager, and this fragment stays visible underneath.
            socialFragment.Show(Activity.SupportFragmentManager, null);
        }

        private void NavigateToStores(Unit unit)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<StoresFragment>(this, requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// The parameter becomes the arguments bundle of the intermediate info-page screen, so that
        /// screen gets the data the view model chose.
        /// </summary>
        private void NavigateToInfoPages(InfoPageIntermediateViewModel.Parameter parameter)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<InfoPageIntermediateFragment>(this, parameter.ToNavBundle(), requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// Works like NavigateToInfoPages, but opens a single info page from an
        /// InfoPageViewModel.Parameter.
        /// </summary>
        private void NavigateToInfoPage(InfoPageViewModel.Parameter parameter)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<InfoPageFragment>(this, parameter.ToNavBundle(), requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// The FAQ parameter is passed as a bundle, and this target is added without a requestCode.
        /// </summary>
        private void NavigateToFAQ(FAQViewModel.Parameter parameter)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<FAQFragment>(this, parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// Follows the hide-and-add back-stack pattern described in NavigateToSafeEntranceMenu.
        /// </summary>
        private void NavigateToTutorials(Unit unit)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<TutorialsIntermediateFragment>(this, requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// The developer menu is added with the same hide-and-add pattern as the other profile
        /// screens.
        /// </summary>
        private void NavigateToDevMenu(Unit unit)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<DevMenuFragment>(this, requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// Creates the fragment by its Java class name through the activity's fragment factory and
        /// shows it on the activity's manager, tagged with the type name. If the created fragment
        /// is not a BottomSheetDialogFragment, the as-cast yields null and the Show call throws.
        /// </summary>
        private void NavigateToAuthorization()
        {
            ((Activity.SupportFragmentManager.FragmentFactory.Instantiate(Activity.ClassLoader, Java.Lang.Class.FromType(typeof(ToolbarContainerFragment)).Name)) as BottomSheetDialogFragment)!
                .Show(Activity.SupportFragmentManager, nameof(ToolbarContainerFragment));
        }
    }
}
