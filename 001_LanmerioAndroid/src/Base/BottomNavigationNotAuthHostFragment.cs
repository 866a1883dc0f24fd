/*
 * Hosts the screen a signed-out user sees behind the bottom navigation bar. On first creation it
 * adds the injected catalog container as a child fragment. Once the view exists, it marks the
 * catalog item as selected and subscribes to item selection. Selecting any item resets the view
 * model's search state without awaiting it, then moves on to login. Login is reached either by
 * finishing MainNotAuthActivity with an OK result or by showing a ToolbarContainerFragment over
 * the activity.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Authorization;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Base;
using EBind;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using Microsoft.Maui.ApplicationModel;
using Lifecycle = AndroidX.Lifecycle.Lifecycle;
using Result = Android.App.Result;

namespace Lanmerio.Android.Base;

[Register("lanmerio.Android.Base.BottomNavigationNotAuthHostFragment")]
internal class BottomNavigationNotAuthHostFragment(
    Func<Fragment, BottomNavigationNotAuthViewModel> newViewModel,
    UnauthorizedCatalogContainerFragment catalogContainerFragment)
    : BaseFragment<BottomNavigationNotAuthViewModel>(newViewModel)
{
    private const string CATALOG_CONTAINER_TAG = nameof(CATALOG_CONTAINER_TAG);
    private const string AUTH_CONTAINER_TAG = nameof(AUTH_CONTAINER_TAG);

    private readonly UnauthorizedCatalogContainerFragment _catalogContainerFragment = catalogContainerFragment;

    private BottomNavigationView _bottomNavigation;

    protected override int LayoutId => Resource.Layout.bottom_navigation_auth_host_fragment;


    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Add only on a fresh start: on recreation the child fragment manager restores the tagged
        // fragment itself, so adding it again would stack a duplicate.
        if (savedInstanceState == null)
        {
            ChildFragmentManager.BeginTransaction()
                .Add(Resource.Id.container_root, _catalogContainerFragment, CATALOG_CONTAINER_TAG)
                .Commit();
        }
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        _bottomNavigation = view.FindViewById<BottomNavigationView>(Resource.Id.bottom_navigation);
        // Set before the handler is attached, so this programmatic selection does not trigger
        // navigation to login.
        _bottomNavigation.SelectedItemId = Resource.Id.navigation_catalog;
        // The wrapper removes the handler when the view lifecycle reaches OnDestroy, so a
        // recreated view never keeps a handler bound to the old BottomNavigationView.
        _bottomNavigation.ItemSelected += new DisposableDelegate<EventHandler<NavigationBarView.ItemSelectedEventArgs>>(
            (s, e) =>
            {
                ViewModel.DoResetSearchStateAsync().SafeFireAndForget();
                NavigateToLogin();
            },
            h => _bottomNavigation.ItemSelected -= h)
            .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
    }

    private void NavigateToLogin()
    {
        // When running inside MainNotAuthActivity, the result goes back to the activity that
        // started it; in any other activity, the auth container is shown as a dialog instead.
        if (Platform.CurrentActivity is MainNotAuthActivity mainActivity)
        {
            var intent = new Intent();
            intent.PutExtra("stateCode", 1);
            mainActivity.SetResult(Result.Ok, intent);
            mainActivity.Finish();
        }
        else
        {
            var fm = RequireActivity().SupportFragmentManager;
            fm.FragmentFactory.Instantiate<ToolbarContainerFragment>()
                .Show(fm, AUTH_CONTAINER_TAG);
        }
    }
    
    public ContainerFragment GetContainer()
    {
       // Yields null if no fragment carries the tag or if it is not a ContainerFragment.
       return ChildFragmentManager.FindFragmentByTag(CATALOG_CONTAINER_TAG) as ContainerFragment;
    }
}
