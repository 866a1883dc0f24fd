/*
 * Hosts the app's five tab containers (home, catalog, cart, cashback, profile) under a bottom
 * navigation bar and switches between them in the child fragment manager. A container is created
 * through its Lazy the first time its tab needs it and is added under a fixed tag, and every later
 * lookup finds it again by that tag. OnCreate adds home on a fresh start. OnViewCreated wires the
 * badges, the cart title, back press and the tab selection handler, which calls
 * SwitchFragmentContainers to hide the old container and show, attach or add the new one.
 * OnTrimMemory frees hidden fragments that are not tab containers.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Activity;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Authorization;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Base;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Helpers;
using DryIoc;
using EBind;
using Google.Android.Material.Badge;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;

namespace Lanmerio.Android.Base;

[Register("lanmerio.Android.Base.BottomNavigationHostFragment")]
class BottomNavigationHostFragment : BaseFragment<BottomNavigationViewModel>
{
    /// <summary>
    /// These tags name the containers in ChildFragmentManager. Through nameof, each value is its
    /// constant's own name, so HOME_CONTAINER_TAG holds "HOME_CONTAINER_TAG".
    /// </summary>
    private const string CART_CONTAINER_TAG = nameof(CART_CONTAINER_TAG);
    private const string CASHBACK_CONTAINER_TAG = nameof(CASHBACK_CONTAINER_TAG);
    private const string CATALOG_CONTAINER_TAG = nameof(CATALOG_CONTAINER_TAG);
    private const string HOME_CONTAINER_TAG = nameof(HOME_CONTAINER_TAG);
    private const string PROFILE_CONTAINER_TAG = nameof(PROFILE_CONTAINER_TAG);

    /// <summary>
    /// A container is built only when ContainerForTag first reads Value, and every later read
    /// returns the same instance.
    /// </summary>
    private readonly Lazy<CartContainerFragment> _cartContainerFragment;
    private readonly Lazy<LoyaltyContainerFragment> _cashbackContainerFragment;
    private readonly Lazy<CatalogContainerFragment> _catalogContainerFragment;
    private readonly Lazy<HomeContainerFragment> _homeContainerFragment;
    private readonly Lazy<ProfileContainerFragment> _profileContainerFragment;

    /// <summary>
    /// Set in OnViewCreated and enabled only while a tab other than home is selected. Back
    /// therefore returns to home first and is otherwise left to other callbacks.
    /// </summary>
    private OnBackPressedCallback? _backPressCallback;
    private BottomNavigationView? _bottomNavigation;

    public BottomNavigationHostFragment(
        Func<AndroidX.Fragment.App.Fragment, BottomNavigationViewModel> newViewModel,
        Lazy<HomeContainerFragment> homeContainerFragment,
        Lazy<CatalogContainerFragment> catalogContainerFragment,
        Lazy<CartContainerFragment> cartContainerFragment,
        Lazy<LoyaltyContainerFragment> cashbackContainerFragment,
        Lazy<ProfileContainerFragment> profileContainerFragment
    ) : base(newViewModel)
    {
        _homeContainerFragment = homeContainerFragment;
        _catalogContainerFragment = catalogContainerFragment;
        _cartContainerFragment = cartContainerFragment;
        _cashbackContainerFragment = cashbackContainerFragment;
        _profileContainerFragment = profileContainerFragment;
    }

    protected override int LayoutId => Resource.Layout.bottomnavigationhost_fragment;
    /// <summary>
    /// The container last placed by OnCreate or SwitchFragmentContainers. It stays null after a
    /// restore from saved state until the first tab switch.
    /// </summary>
    public AndroidX.Fragment.App.Fragment? CurrentContainerFragment { get; private set; }

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // Runs only on a fresh start. After recreation the fragment manager restores the
        // containers it had, so adding home again would give a second one.
        if (savedInstanceState == null)
        {
            var containerFragment = ContainerForTag(HOME_CONTAINER_TAG);

            ChildFragmentManager.BeginTransaction()
                .Add(Resource.Id.fragment_container, containerFragment, HOME_CONTAINER_TAG)
                .Commit();

            CurrentContainerFragment = containerFragment;
        }

        // Selecting the profile item runs the ItemSelected handler registered in OnViewCreated, so
        // the switch happens as it would for a tap.
        ViewModel.ShowSProfileCommand.SafeSubscribe(_ => { _bottomNavigation.SelectedItemId = Resource.Id.profile_tabbar_item; }, this);
    }

    public void OnTrimMemory([GeneratedEnum] TrimMemory level)
    {
        switch (level)
        {
            // When memory is low, hidden fragments that still have a view and are not tab
            // containers are detached. Their view hierarchy is dropped but their state stays in
            // the manager.
            case TrimMemory.RunningLow:
            case TrimMemory.RunningCritical:
            {
                var transaction = ChildFragmentManager.BeginTransaction();

                foreach (var fragment in ChildFragmentManager.Fragments
                             .Where(f => f.View != null && f.IsHidden && !IsTabbarFragment(f)))
                    transaction.Detach(fragment);

                transaction.CommitAllowingStateLoss();
            }
                break;
            // At these levels such fragments are removed altogether, including ones already
            // without a view. CommitNow applies the removal at once instead of on a later pass.
            case TrimMemory.Moderate:
            case TrimMemory.Complete:
            {
                var transaction = ChildFragmentManager.BeginTransaction();

                foreach (var fragment in ChildFragmentManager.Fragments
                             .Where(f => (f.View == null || f.IsHidden) && !IsTabbarFragment(f)))
                    transaction.Remove(fragment);

                transaction.CommitNowAllowingStateLoss();
            }
                break;
        }
    }

    public override void OnViewCreated(View? view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        _bottomNavigation = view.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);
        var cartItem = _bottomNavigation.Menu.FindItem(Resource.Id.basket_tabbar_item);
        var cashbackItem = _bottomNavigation.Menu.FindItem(Resource.Id.cashback_tabbar_item);

        // On each count the badge is recreated: the old one is disposed, then fetched again and
        // recolored. A count of 0 hides it, and a count of 3 shows a visible 3.
        var basketBadge = RecreateBadge(Resource.Id.basket_tabbar_item);

        // ObserveOn moves updates to the main thread before they touch the badge. The subscription
        // ends at the view lifecycle's OnDestroy.
        ViewModel.BasketItemCount
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(count =>
            {
                basketBadge.Dispose();
                basketBadge = RecreateBadge(Resource.Id.basket_tabbar_item);

                basketBadge.SetVisible(count != 0);
                basketBadge.Number = count;
            })
            .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);

        var loyaltyBadge = RecreateBadge(Resource.Id.cashback_tabbar_item);
        // The cashback badge follows the same recreate-and-set pattern and is tied to the view
        // lifecycle owner.
        ViewModel.OffersItemCount.SafeSubscribe(count =>
        {
            loyaltyBadge.Dispose();
            loyaltyBadge = RecreateBadge(Resource.Id.cashback_tabbar_item);

            loyaltyBadge.SetVisible(count != 0);
            loyaltyBadge.Number = count;
        }, ViewLifecycleOwner);

        // When the sum is null, the cart item falls back to the fixed title "Корзина".
        ViewModel.BasketSum
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(sum => { cartItem.SetTitle(sum ?? "Корзина"); })
            .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);

        // The binding runs UpdateProfileBadge again when CommonCounter reports a change. It is
        // disposed with the view.
        var profileBadgeBinding = new EBind.EBinding();
        profileBadgeBinding.Add(() => UpdateProfileBadge(ViewModel.CommonCounter));
        profileBadgeBinding.AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);

        // Registered against the view lifecycle, so it goes away with the view. While enabled,
        // back selects home through the normal selection path.
        _backPressCallback = RequireActivity().OnBackPressedDispatcher
            .AddCallback(ViewLifecycleOwner, () => _bottomNavigation.SelectedItemId = Resource.Id.home_tabbar_item);

        // The initial state follows whichever item is selected when the view is built.
        _backPressCallback.Enabled = _bottomNavigation.SelectedItemId != Resource.Id.home_tabbar_item;

        _bottomNavigation.ItemSelected += new DisposableDelegate<EventHandler<NavigationBarView.ItemSelectedEventArgs>>(
            (s, e) =>
            {
                var navigation = (BottomNavigationView) s;

                // SelectedItemId still holds the old item here because the event fires before the
                // bar changes its selection. That lets both the previous and the next tab be
                // reported.
                var previousTabbarItem = EnumFromId(navigation.SelectedItemId);
                var tabbarItem = EnumFromId(e.Item.ItemId);
                ViewModel.OnClicked(previousTabbarItem, tabbarItem);

                // Tapping the tab that is already selected notifies its container, if that
                // container implements IFragmentContainer. The handler then returns without
                // switching.
                if (e.Item.ItemId == navigation.SelectedItemId)
                {
                    (ChildFragmentManager.FindFragmentByTag(ContainerTagFromItemId(navigation.SelectedItemId)) as
                        IFragmentContainer)?.PostRepeatedOpenEvent();
                    return;
                }

                _backPressCallback.Enabled = e.Item.ItemId != Resource.Id.home_tabbar_item;

                SwitchFragmentContainers(navigation.SelectedItemId, e.Item.ItemId);
                // Handled = true tells the bar to mark the tapped item as selected.
                e.Handled = true;
            },
            h => { _bottomNavigation.ItemSelected -= h; }
        ).AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
    }

    public override void OnResume()
    {
        base.OnResume();
        // A screen asked for before the tabs were up (a link at start, a screen that waited for
        // sign-in) opens once they are.
        DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<INavigationService>().ReadyForDelayedNavigation();
    }

    private void ToogleCahshbackItem(bool isCashbackDisabled) =>
        _bottomNavigation.Menu.FindItem(Resource.Id.cashback_tabbar_item).SetEnabled(!isCashbackDisabled);

    /// <summary>
    /// Both maps accept only the five tab ids. Any other id throws NotSupportedException.
    /// </summary>
    private static BottomNavigationViewModel.TabbarItem EnumFromId(int itemId) =>
        itemId switch
        {
            Resource.Id.home_tabbar_item => BottomNavigationViewModel.TabbarItem.Home,
            Resource.Id.catalog_tabbar_item => BottomNavigationViewModel.TabbarItem.Catalog,
            Resource.Id.basket_tabbar_item => BottomNavigationViewModel.TabbarItem.Cart,
            Resource.Id.cashback_tabbar_item => BottomNavigationViewModel.TabbarItem.Cashback,
            Resource.Id.profile_tabbar_item => BottomNavigationViewModel.TabbarItem.Profile,
            _ => throw new NotSupportedException()
        };

    private static string ContainerTagFromItemId(int itemId) =>
        itemId switch
        {
            Resource.Id.home_tabbar_item => HOME_CONTAINER_TAG,
            Resource.Id.catalog_tabbar_item => CATALOG_CONTAINER_TAG,
            Resource.Id.basket_tabbar_item => CART_CONTAINER_TAG,
            Resource.Id.cashback_tabbar_item => CASHBACK_CONTAINER_TAG,
            Resource.Id.profile_tabbar_item => PROFILE_CONTAINER_TAG,
            _ => throw new NotSupportedException()
        };

    /// <summary>
    /// Reading Value creates the container on first use, and later calls return that same instance.
    /// </summary>
    private Fragment ContainerForTag(string containerTag) => containerTag switch
    {
        HOME_CONTAINER_TAG => _homeContainerFragment.Value,
        CATALOG_CONTAINER_TAG => _catalogContainerFragment.Value,
        CART_CONTAINER_TAG => _cartContainerFragment.Value,
        CASHBACK_CONTAINER_TAG => _cashbackContainerFragment.Value,
        PROFILE_CONTAINER_TAG => _profileContainerFragment.Value,
        _ => throw new NotSupportedException()
    };

    /// <summary>
    /// Tab containers are recognised only by their tag, which is how OnTrimMemory leaves them in
    /// place.
    /// </summary>
    private static bool IsTabbarFragment(Fragment fragment) => fragment.Tag switch
    {
        HOME_CONTAINER_TAG => true,
        CATALOG_CONTAINER_TAG => true,
        CART_CONTAINER_TAG => true,
        CASHBACK_CONTAINER_TAG => true,
        PROFILE_CONTAINER_TAG => true,
        _ => false,
    };

    private void SwitchFragmentContainers(int currentItemId, int nextItemId)
    {
        // currentItemId is still the bar's selected id, so this finds the container being left. It
        // is null if that container was never added.
        var currentFragment = ChildFragmentManager.FindFragmentByTag(ContainerTagFromItemId(currentItemId));

        var transaction = ChildFragmentManager.BeginTransaction();

        if (currentFragment != null)
        {
            transaction.Hide(currentFragment);

            // The cart container is removed rather than only hidden. Returning to the cart tab
            // therefore adds it again through ContainerForTag.
            if (currentFragment is CartContainerFragment cartContainer)
                transaction.Remove(cartContainer);
        }

        var containerTag = ContainerTagFromItemId(nextItemId);

        // A container that is not in the manager is added under its tag. One that is found is
        // attached if it has no view and shown if it is hidden, so it comes back from either
        // state.
        if (ChildFragmentManager.FindFragmentByTag(containerTag) is not { } nextFragment)
        {
            nextFragment = ContainerForTag(containerTag);

            transaction.Add(Resource.Id.fragment_container, nextFragment, containerTag);
        }
        else
        {
            if (nextFragment.View == null)
                transaction.Attach(nextFragment);

            if (nextFragment.IsHidden)
                transaction.Show(nextFragment);
        }

        // AllowingStateLoss lets a switch commit even after state is saved, though it can then be
        // lost on recreation.
        transaction.CommitAllowingStateLoss();

        CurrentContainerFragment = nextFragment;
    }

    private void OnNavigateLogin(Unit _)
    {
        RequireActivity().SupportFragmentManager.FragmentFactory.Instantiate<ToolbarContainerFragment>();
    }

    /// <summary>
    /// Returns the selected tab's container. The result is null if that container is not added yet
    /// or is not a ContainerFragment.
    /// </summary>
    public ContainerFragment? GetContainer() =>
        ChildFragmentManager.FindFragmentByTag(ContainerTagFromItemId(_bottomNavigation.SelectedItemId)) as
            ContainerFragment;
    
    /// <summary>
    /// GetOrCreateBadge returns the item's existing badge if there is one. The red background and
    /// white text are applied again each time.
    /// </summary>
    private BadgeDrawable RecreateBadge(int menuItemId)
    {
        var badge = _bottomNavigation.GetOrCreateBadge(menuItemId);
        badge.BackgroundColor = ContextCompat.GetColor(Context!, Resource.Color.red_4);
        badge.BadgeTextColor = (int) global::Android.Graphics.Color.White;
        return badge;
    }

    private void UpdateProfileBadge(int count)
    {
        // A count of zero removes the profile badge entirely. Any other count shows its number,
        // for example 5.
        if (count == 0)
        {
            _bottomNavigation.RemoveBadge(Resource.Id.profile_tabbar_item);
            return;
        }

        var badge = RecreateBadge(Resource.Id.profile_tabbar_item);
        badge.Number = count;
    }
}
