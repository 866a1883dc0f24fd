/*
 * Turns a resolved deeplink into Android navigation from a host fragment. ResolveDeeplink stores
 * that fragment and hands the deeplink to the base class, and the overrides here supply the
 * platform navigation behind the base class's hooks. Each hook first checks CanNavigate, then
 * either selects a bottom-navigation tab through NavigateToTab or stacks a new fragment over the
 * host in a back-stack transaction. The work runs synchronously, so every hook wraps its
 * Result<Unit, DomainError> in an already completed task, and any non-navigable state is reported
 * as an UnknownError rather than thrown.
 */
using System;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Google.Android.Material.BottomNavigation;
using AndroidX.Fragment.App;
using System.Reactive;
using AndroidX.Lifecycle;
using Lanmerio.Android.Authorization;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Ecom.PriceChecker;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.InfoPages;
using Lanmerio.Android.Profile;
using Lanmerio.Android.Profile.GiftCards;
using Lanmerio.Android.Streams;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Deeplinks;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Products.ViewModels;
using AndroidX.Core.App;
using Lanmerio.Common.InfoPages;

namespace Lanmerio.Android.Deeplinks
{
    public class DeeplinkManager : BaseDeeplinkManager, IDeeplinkManager
    {
        /// <summary>
        /// The host every navigation hook reads, replaced on each ResolveDeeplink call. It is null
        /// until the first call; CanNavigate catches the resulting exception and reports false, so
        /// the hooks fail instead of crashing.
        /// </summary>
        private Fragment Fragment { get; set; }


        public DeeplinkManager(ICategoryRepository categoryRepository, IUserContext userContext, IInfoMessageService infoMessageService, IInfoPagesRepository infoPagesRepository, IDataBroker dataBroker)
           : base(categoryRepository, userContext, infoMessageService, infoPagesRepository, dataBroker)
        {
        }

        public async Task ResolveDeeplink(Fragment parentFragment, Deeplink deeplink)
        {
            // Must be assigned before the base call, because the hooks it reaches use this field
            // to find the fragment manager and activity.
            Fragment = parentFragment;
            await base.ResolveDeeplink(deeplink); 
        }

        protected override Task<Result<Unit, DomainError>> NavigateToAuthorization()
        {
            // Like every hook here, an unusable host yields a failed Result rather than an
            // exception.
            if (!CanNavigate())
            {
                return Task.FromResult(Result.Failure<Unit, DomainError>(new UnknownError()));
            }

            Fragment.RequireActivity().SupportFragmentManager.FragmentFactory.Instantiate<ToolbarContainerFragment>();
            return Task.FromResult(Result.Success<Unit, DomainError>(new Unit()));
        }

        protected override Task<Result<Unit, DomainError>> NavigateToCart()
        {
            // Tab destinations delegate to NavigateToTab; Task.FromResult only fits its
            // synchronous result to the async signature of the override.
            return Task.FromResult(NavigateToTab(Resource.Id.basket_tabbar_item));
        }

        protected override Task<Result<Unit, DomainError>> NavigateToCashback()
        {
            return Task.FromResult(NavigateToTab(Resource.Id.cashback_tabbar_item));
        }

        protected override Task<Result<Unit, DomainError>> NavigateToCatalog()
        {
            return Task.FromResult(NavigateToTab(Resource.Id.catalog_tabbar_item));
        }

        protected override Task<Result<Unit, DomainError>> NavigateToCategory(CategoryViewModel.Parameter parameter)
        {
            if (!CanNavigate())
            {
                return Task.FromResult(Result.Failure<Unit, DomainError>(new UnknownError()));
            }
         
            // Hiding the host instead of removing it keeps its view and state alive. Because the
            // transaction is added to the back stack, pressing Back pops it, which removes the
            // added screen and shows the host again. The null-conditional never skips in practice,
            // since CanNavigate has already confirmed the field is set.
            this.Fragment?.ParentFragmentManager
                .BeginTransaction()
                .Hide(this.Fragment)
                .Add<CategoryFragment>(this.Fragment, parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();

            return Task.FromResult(Result.Success<Unit, DomainError>(new Unit()));
        }

        protected override Task<Result<Unit, DomainError>> NavigateToProductDetails(ProductDetailsViewModel.Parameter parameter)
        {
            if (!CanNavigate())
            {
                return Task.FromResult(Result.Failure<Unit, DomainError>(new UnknownError()));
            }
            
            this.Fragment?.ParentFragmentManager
                .BeginTransaction()
                .Hide(this.Fragment)
                .Add<ProductDetailsFragment>(this.Fragment, parameter.ToNavBundle(), popEnterResId: Resource.Animation.zoom_in_scale)
                .AddToBackStack(null)
                .Commit();

            return Task.FromResult(Result.Success<Unit, DomainError>(new Unit()));
        }

        protected override Task<Result<Unit, DomainError>> NavigateToProducts(BrokerToken parameter)
        {
            if (!CanNavigate())
            {
                return Task.FromResult(Result.Failure<Unit, DomainError>(new UnknownError()));
            }

            this.Fragment?.ParentFragmentManager
                .BeginTransaction()
                .Hide(this.Fragment)
                .Add<CatalogProductsFragment>(this.Fragment, parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();

            return Task.FromResult(Result.Success<Unit, DomainError>(new Unit()));
        }

        protected override Task<Result<Unit, DomainError>> NavigateToFAQ(FAQViewModel.Parameter parameter)
        {
            if (!CanNavigate())
            {
                return Task.FromResult(Result.Failure<Unit, DomainError>(new UnknownError()));
            }

            this.Fragment?.ParentFragmentManager
                .BeginTransaction()
                .Hide(this.Fragment)
                .Add<FAQFragment>(this.Fragment, parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();


            return Task.FromResult(Result.Success<Unit, DomainError>(new Unit()));
        }

        protected override Task<Result<Unit, DomainError>> NavigateToInfoPages(InfoPageIntermediateViewModel.Parameter parameter)
        {
            if (!CanNavigate())
            {
                return Task.FromResult(Result.Failure<Unit, DomainError>(new UnknownError()));
            }

            this.Fragment?.ParentFragmentManager
                .BeginTransaction()
                .Hide(this.Fragment)
                .Add<InfoPageIntermediateFragment>(this.Fragment, parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();

            return Task.FromResult(Result.Success<Unit, DomainError>(new Unit()));
        }

        protected override Task<Result<Unit, DomainError>> NavigateToProfile()
        {
            return Task.FromResult(NavigateToTab(Resource.Id.profile_tabbar_item));
        }

        protected override Task<Result<Unit, DomainError>> NavigateToPriceChecker()
        {
            if (!CanNavigate())
            {
                return Task.FromResult(Result.Failure<Unit, DomainError>(new UnknownError()));
            }

            // Unlike the other screens, this one goes through the Activity's manager and replaces
            // whatever fills its main container, so the host fragment is not kept hidden underneath.
            this.Fragment.Activity.SupportFragmentManager.Replace<PriceCheckerFragment>(Resource.Id.fragment)
               .AddToBackStack(null)
               .Commit();

            return Task.FromResult(Result.Success<Unit, DomainError>(new Unit()));

        }

        protected override Task<Result<Unit, DomainError>> NavigateToUserSubscriptions()
        {
            if (!CanNavigate())
            {
                return Task.FromResult(Result.Failure<Unit, DomainError>(new UnknownError()));
            }
            
            this.Fragment?.ParentFragmentManager
                .BeginTransaction()
                .Hide(this.Fragment)
                .Add<SubscriptionsFragment>(this.Fragment)
                .AddToBackStack(null)
                .Commit();

            return Task.FromResult(Result.Success<Unit, DomainError>(new Unit()));
        }

        protected override Task<Result<Unit, DomainError>> NavigateToStreams()
        {
            if (!CanNavigate())
            {
                return Task.FromResult(Result.Failure<Unit, DomainError>(new UnknownError()));
            }
            
            this.Fragment?.ParentFragmentManager
                .BeginTransaction()
                .Hide(this.Fragment)
                .Add<StreamListFragment>(this.Fragment)
                .AddToBackStack(null)
                .Commit();

            return Task.FromResult(Result.Success<Unit, DomainError>(new Unit()));
        }

        protected override Task<Result<Unit, DomainError>> NavigateToGiftCards()
        {
            if (!CanNavigate())
            {
                return Task.FromResult(Result.Failure<Unit, DomainError>(new UnknownError()));
            }
            
            this.Fragment?.ParentFragmentManager
                .BeginTransaction()
                .Hide(this.Fragment)
                .Add<GiftCardsFragment>(this.Fragment)
                .AddToBackStack(null)
                .Commit();

            return Task.FromResult(Result.Success<Unit, DomainError>(new Unit()));
        }

        /// <summary>
        /// Gate for every hook: the host must be added and visible, and both the host and its
        /// activity must be at least Started, meaning Started or Resumed. Committing a transaction
        /// outside that state can throw in AndroidX once state has been saved, so navigation is
        /// refused early instead.
        /// </summary>
        private bool CanNavigate()
        {
            try
            {
                return Fragment.IsVisible
                && Fragment.IsAdded
                && Fragment.Activity.Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Started)
                && Fragment.Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Started);
            }
            catch (Exception)
            {
                // Any exception counts as "cannot navigate", for example a NullReferenceException
                // when no host is set or when the host is detached and has no Activity.
                return false;
            }
        }

        /// <summary>
        /// Switches tabs through the activity's BottomNavigationView instead of a fragment
        /// transaction, so the tab bar's own selection handling decides which screen appears. The
        /// argument is a menu item id such as basket_tabbar_item, not an index.
        /// </summary>
        private Result<Unit, DomainError> NavigateToTab(int resourceId)
        {
            if (!CanNavigate())
            {
                return Result.Failure<Unit, DomainError>(new UnknownError());
            }

            var bottomNavigation = this.Fragment.Activity
                .FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);


            // A layout without the tab bar cannot switch tabs, so this is reported as a failure
            // rather than ignored.
            if (bottomNavigation is null)
            {
                return Result.Failure<Unit, DomainError>(new UnknownError());
            }

            // Setting SelectedItemId selects the item as a tap on it would, which runs the view's
            // listeners.
            bottomNavigation.SelectedItemId = resourceId;
            bottomNavigation.SelectedItemId = resourceId;

            return Result.Success<Unit, DomainError>(new Unit());
        }
    }
}
