/*
 * Catalog screen that shows top categories in a three-column grid, along with a search entry and a
 * receive-method selector. It swaps between content, progress and error views according to the
 * view model's state. OnCreate subscribes to the view model's navigation streams for the whole
 * fragment lifetime, while OnViewCreated wires views and bindings that are released with the view
 * lifecycle. Each navigation adds the next fragment into catalog_container through
 * ParentFragmentManager and records it on the back stack, so Back returns here.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content.Res;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Ecom.AddressStoreSelection;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Home;
using Bumptech.Glide;
using Google.Android.Material.AppBar;
using Google.Android.Material.BottomNavigation;
using EBind;
using VisibilitySwitch;

namespace Lanmerio.Android.Catalog
{
    class CatalogFragment :
        BaseToolbarFragment<CatalogViewModel>
    {
        public CatalogFragment(Func<Fragment, CatalogViewModel> newViewModel)
            : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.catalog_fragment;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.OpenAddressCheckCommand.SafeSubscribe(p =>
                    Show<AddressFragment, AddressViewModel.Parameter>(p),
                this);

            // Results are moved to MainThread.Scheduler because the fragment transactions in the
            // handlers touch views and the fragment manager. Disposing on OnDestroy rather than
            // with the view keeps these subscriptions alive while this fragment is hidden behind a
            // pushed screen.
            ViewModel.NavigateNextCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(NavigateNextForResult)
                .AutoDispose(this, Lifecycle.Event.OnDestroy);

            ViewModel.NavigateToProductsCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(OnNavigateToProductsNext)
                .AutoDispose(this, Lifecycle.Event.OnDestroy);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var receiveMethodSelectView = view.RequireView<ReceiveMethodSelectView>(Resource.Id.receive_method_select_view);
            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycler);
            var searchView = view.FindViewById<AndroidX.AppCompat.Widget.SearchView>(Resource.Id.search_view);
            var appBarLayout = view.FindViewById<AppBarLayout>(Resource.Id.app_bar);

            var contentView = view.FindViewById(Resource.Id.content_container);
            var progressBarView = view.FindViewById(Resource.Id.progress_bar_view);
            var errorView = view.FindViewById(Resource.Id.error_view);
            var errorMessage = errorView.FindViewById<TextView>(Resource.Id.message);

            var errorHint = errorView.FindViewById<TextView>(Resource.Id.hint);
            var retryButton = errorView.FindViewById<Button>(Resource.Id.retry_button);

            var showQrButton = errorView.FindViewById<Button>(Resource.Id.showQr);

            // Each VisualState value maps to exactly one container, and SwitchState shows the
            // mapped view for the given state. The switch starts at default(VisualState), the
            // enum's zero value.
            var visibilitySwitch = new VisibilitySwitch<VisualState>(default(VisualState))
            {
                { VisualState.DataReceived, contentView },
                { VisualState.InProgress, progressBarView },
                { VisualState.FatalError, errorView }
            };

            // Three columns per row; the decoration adds the spacing between grid cells.
            recyclerView.SetLayoutManager(new GridLayoutManager(this.Activity, 3));
            recyclerView.AddItemDecoration(new GridSpacesItemDecoration(8, 0));
            appBarLayout.AddOnOffsetChangedListener(
                new AppBarStateChangeListener(OnStateChanged));
            // This is called once by hand so the toolbar title starts in the expanded-state
            // visibility (Gone) before the listener reports its first offset.
            OnStateChanged(AppBarStateChangeListener.State.Expanded);

            // OnBindCategory fills each recycled cell and OnCategoryItemClick handles taps. The
            // rows come from ViewModel.TopCategories through the binding below.
            var categoryAdapter = new ObservableRecyclerAdapter<CategoryItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.category_item_list_cell,
                BindViewHolderDelegate = OnBindCategory,
                ClickCallback = OnCategoryItemClick
            };

            recyclerView.SetAdapter(categoryAdapter);

            searchView.QueryHint = ViewModel.SearchPlaceholder;
            searchView.SetOnClickListener(new ViewOnClickListener(OnOpenSearch));

            receiveMethodSelectView.Bind(ViewModel.ReceiveMethodViewModel, ViewLifecycleOwner);

            // Every binding here, including the click handlers, is disposed with
            // ViewLifecycleOwner, so a recreated view gets fresh bindings instead of duplicates.
            new EBinding
            {
                {
                    () => errorMessage.Text == ViewModel.ErrorTitle
                },
                {
                    () => errorHint.Text == ViewModel.ErrorMessage
                },
                {
                    EqualityFlag.AsString
                },
                () => visibilitySwitch.SwitchState(ViewModel.State),
                {
                    () => categoryAdapter.DataSource == ViewModel.TopCategories
                },
                {
                    // Tapping the retry button inside the error view calls ViewModel.Retry.
                    retryButton,
                    nameof(Button.Click),
                    ViewModel.Retry
                },
                { showQrButton, nameof(Button.Click), () => Show<LoyaltyCardPdf417PortraitFragment>() },

                {()=>showQrButton.SetVisibility(ViewModel.IsAuthorized) }
            }.AutoDispose(ViewLifecycleOwner);

            
        }

        /// <summary>
        /// The title label appears only when the app bar is fully collapsed and stays Gone in every
        /// other state. The null check covers layouts that have no title label.
        /// </summary>
        private void OnStateChanged(AppBarStateChangeListener.State state)
        {
            if (ToolbarTitleLabel is not null)
            {
                ToolbarTitleLabel.Visibility = state == AppBarStateChangeListener.State.Collapsed ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        private void OnCategoryItemClick(CachingViewHolder vh, CategoryItemViewModel vm, int arg3)
        {
            ViewModel.NavigateToCategory(vm);
        }

        private void OnBindCategory(
            CachingViewHolder holder,
            CategoryItemViewModel model,
            int position,
            CompositeDisposable disposable)
        {
            // Holders are recycled, so any pending Glide load is cleared and the fallback image is
            // set first. Without this, a late download or the previous item's image could show on
            // this cell.
            var iconView = holder.FindCachedView<ImageView>(Resource.Id.icon);
            holder.ItemView.ContentDescription = model.Title;

            Glide.With(RequireContext()).Clear(iconView);
            iconView.SetImageResource(Resource.Drawable.catalog_fallback);
            iconView.ClipToOutline = true;

            // A local image for the category type takes priority over the remote URL. If there is
            // neither, the fallback drawable set above remains.
            var categoryImage = model.CategoryType.ToImageResource();
            if (categoryImage.HasValue)
            {
                iconView.SetImageResource(categoryImage.Value);
                return;
            }
            else if(!string.IsNullOrWhiteSpace(model.Category.TopCategoryImageUrl))
            {
                iconView.FromUrlAnimated(model.Category.TopCategoryImageUrl);
                return;
            }
        }

        /// <summary>
        /// Hiding this fragment instead of replacing it keeps its view and state alive. Popping the
        /// back stack removes CategoryFragment and shows this fragment again.
        /// </summary>
        void NavigateNextForResult(CategoryViewModel.Parameter parameter)
        {
            ParentFragmentManager.BeginTransaction()
                  .Hide(this) // hide current fragment
                  .Add<CategoryFragment>(ParentFragment, parameter.ToNavBundle(), containerViewId: Resource.Id.catalog_container)
                  .AddToBackStack(null)
                  .Commit();
        }

        /// <summary>
        /// This uses the same hide, add and back-stack pattern as NavigateNextForResult, but opens
        /// ProductsFragment with the products parameter bundle.
        /// </summary>
        void OnNavigateToProductsNext(ProductsViewModel.Parameter parameter)
        {
            ParentFragmentManager.BeginTransaction()
                .Hide(this) // hide current fragment
                .Add<ProductsFragment>(ParentFragment, parameter.ToNavBundle(), containerViewId: Resource.Id.catalog_container)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// Unlike the other navigations, this fragment is not hidden here; the search result
        /// fragment is added into the same container on top of it.
        /// </summary>
        private void OnOpenSearch(View obj)
        {
            ParentFragmentManager.BeginTransaction()
                .Add<Search.SearchProductsResultFragment>(this, containerViewId: Resource.Id.catalog_container)
                .AddToBackStack(null)
                .Commit();
        }
    }
}
