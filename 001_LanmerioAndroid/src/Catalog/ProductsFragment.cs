/*
 * Shows a paged two-column grid of products with a banner row and a recommendations row above it,
 * and lets the user sort, filter, search and open product details or reviews. OnViewCreated finds
 * the views, builds the list adapters through SetupProductList and the loading, error and empty
 * panels through ConfigureProgressAndError. It then binds view-model properties to views and
 * routes view-model commands to navigation and dialogs, mostly for the lifetime of the view. The
 * sort and filter dialogs get this fragment as their target, and the two OnResult overloads pass
 * the chosen values back to the view model.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Deeplinks;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Android.Recommendations;
using Lanmerio.Android.Reviews;
using Lanmerio.Common;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Recommendations.ViewModels;
using EBind;
using VisibilitySwitch;
using static AsyncAwaitBestPractices.SafeFireAndForgetExtensions;
using Lanmerio.Android.Catalog.Search;
using System.Reactive;
using System.Linq.Expressions;
using Lanmerio.Android.Promotions;

namespace Lanmerio.Android.Catalog
{
    internal sealed class ProductsFragment : BaseToolbarFragment<ProductsViewModel>
    {
        private ProductsScrollListener _scrollListener;
        private EndlessRecyclerView _productList;
        /// <summary>
        /// Row holding the recommendations strip, kept so its visibility and padding can follow
        /// changes in the recommendation sections.
        /// </summary>
        private RecyclerView.ViewHolder _recommendationsViewHolder;
        /// <summary>
        /// Banner row at the top of the list, kept so the sales-banner subscription can resync it.
        /// </summary>
        private BannersInCategory _banners;

        /// <summary>
        /// The base class gets a factory that reads the navigation parameter from the fragment's
        /// arguments and builds the view model from it.
        /// </summary>
        public ProductsFragment(Func<ProductsViewModel.Parameter, ProductsViewModel> newViewModel, IDeeplinkManager deeplinkManager) : base(f => newViewModel(f.RequireNavParam<ProductsViewModel.Parameter>()))
        {
        }

        public override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The owner here is the fragment, not its view lifecycle, so this subscription is made
            // once per fragment instance and survives view recreation.
            ViewModel.OpenBannerRulesCommand
                .SafeSubscribe(NavigateTo<WebFragment, WebViewModel.Parameter>, this);
        }

        protected override int LayoutId => Resource.Layout.FragmentProductsList;

        protected override bool HasNavigationButton() => true;

        protected override bool HasRightButton() => true;

        public override void OnViewCreated(View view, global::Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var mainContainer = view.FindViewById<FrameLayout>(Resource.Id.main_container);
            var appBarLayout = view.FindViewById<Google.Android.Material.AppBar.AppBarLayout>(Resource.Id.app_bar);
            _productList = view.RequireView<EndlessRecyclerView>(Resource.Id.list_products);
            var searchView = view.RequireView<AndroidX.AppCompat.Widget.SearchView>(Resource.Id.search_view);

            var sortButton = view.RequireView(Resource.Id.sorting);
            var filtersButton = view.RequireView(Resource.Id.filters);
            var filtersBadge = view.RequireView<TextView>(Resource.Id.filters_badge);

            var appBarSeparator = view.FindViewById<View>(Resource.Id.app_bar_layout_separator);

            mainContainer.AddGoToTopButton(_productList, () => _productList.SmoothScrollToPosition(0), viewLifecycleOwner: ViewLifecycleOwner);

            // A null title becomes an empty string.
            ToolbarTitle = ViewModel.Title ?? string.Empty;

            ConfigureProgressAndError(view);
            // This must run before the subscriptions below, because they use _banners and
            // _recommendationsViewHolder, which it assigns.
            SetupProductList();

            searchView.QueryHint = ViewModel.SearchPlaceholder;
            // Tapping the search field opens a separate search screen instead of typing here.
            searchView.SetOnClickListener(new ViewOnClickListener(OnOpenSearch));

            // Sort and filter clicks start asynchronous view-model work without awaiting it, so
            // the click handler returns at once.
            new EBinding
            {
                { () => filtersButton.Visibility == Converter.BoolToVisible(ViewModel.IsFilteringAvailable) },
                { () => filtersBadge.Visibility == Converter.BoolToVisible(ViewModel.IsFiltersButtonBadgeVisible) },
                { () => filtersBadge.Text == ViewModel.FiltersBadgeText },
                { () => sortButton.Visibility == Converter.BoolToVisible(ViewModel.IsSortButtonVisible) },
                { sortButton, "Click", () => ViewModel.OpenSort().SafeFireAndForget() },
                { filtersButton, "Click", () => ViewModel.OpenFiltersAsync().SafeFireAndForget() },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);

            // When the items are reset, for example after a new sort or filter, the grid scrolls
            // back to the first position.
            ViewModel.OnItemsResetCommand
                .SafeSubscribe(_ => _productList?.SmoothScrollToPosition(0), ViewLifecycleOwner);

            ViewModel.NavigateToProductDetailsCommand
                .SafeSubscribe(NavigateTo<ProductDetailsFragment, ProductDetailsViewModel.Parameter>, ViewLifecycleOwner);

            ViewModel.OpenReviewsCommand
                .SafeSubscribe(p => NavigateTo<ProductReviewsFragment, ProductReviewsViewModel.Parameter>(p), ViewLifecycleOwner);
            ViewModel.NavigateBackCommand
                .SafeSubscribe(_ => OnNavigationButtonClick(), ViewLifecycleOwner);
            ViewModel.OpenSortCommand
                .SafeSubscribe(OnOpenSort, ViewLifecycleOwner);
            ViewModel.OpenFiltersCommand
                .SafeSubscribe(OnOpenFilters, ViewLifecycleOwner);
            ViewModel.ShowQtyDialogCommand
                .SafeSubscribe(ShowQtyInputDialog, ViewLifecycleOwner);

            // Quantity requests from the main grid and from the recommendations strip both open
            // the same dialog.
            ViewModel.Recommendations.ShowQtyDialogCommand
                .SafeSubscribe(ShowQtyInputDialog, ViewLifecycleOwner);

            // StartWithDefault makes this run once on subscription as well as on each change, so
            // the row and the separator are right from the start. With recommendations, the row
            // shows with 20 dp bottom padding and the app-bar separator hides; without them, the
            // row collapses and the separator shows.
            ViewModel.Recommendations.Sections.CollectionChangedAsObservable().StartWithDefault()
                .SafeSubscribe(_ =>
                {
                    if (_recommendationsViewHolder != null)
                    {
                        _recommendationsViewHolder.ItemView.Visibility = Converter.BoolToVisible(ViewModel.Recommendations.HasItems);
                        _recommendationsViewHolder.ItemView.SetPaddingDp(0, 0, 0, ViewModel.Recommendations.HasItems ? 20 : 0);
                    }

                    appBarSeparator.Visibility = Converter.BoolToVisible(!ViewModel.Recommendations.HasItems);
                }, ViewLifecycleOwner);

            // The banner row is resynced with the whole list on each change and once at
            // subscription, which needs _banners to be created already.
            ViewModel.SalesBannerList.CollectionChangedAsObservable().StartWithDefault()
                .SafeSubscribe(_ => _banners.SyncBanners(ViewModel.SalesBannerList, ViewLifecycleOwner),
                ViewLifecycleOwner);

            ViewModel.Recommendations.ShowAllCommand
                .SafeSubscribe(NavigateTo<StaticProductListFragment, StaticProductListViewModel.Parameter>, ViewLifecycleOwner);

            ViewModel.Recommendations.NavigateToProductCommand
                .SafeSubscribe(NavigateTo<ProductDetailsFragment, ProductDetailsViewModel.Parameter>, ViewLifecycleOwner);

            ViewModel.Recommendations.OpenReviewsCommand
                .SafeSubscribe(p => NavigateTo<ProductReviewsFragment, ProductReviewsViewModel.Parameter>(p), ViewLifecycleOwner);
        }

        /// <summary>
        /// The error and empty panels share the emptyOrError container, so the switch shows that
        /// container together with the matching inner layout.
        /// </summary>
        private void ConfigureProgressAndError(View view)
        {
            var progress = view.FindViewById(Resource.Id.progress);
            var isEmptyOrError = view.FindViewById(Resource.Id.emptyOrError);
            var errorLayout = view.FindViewById(Resource.Id.error);
            var emptyLayout = view.FindViewById(Resource.Id.empty);
            var errorMessage = errorLayout.FindViewById<TextView>(Resource.Id.errorMessage);
            var errorHint = errorLayout.FindViewById<TextView>(Resource.Id.errorDesc);
            var errorButton = errorLayout.FindViewById<Button>(Resource.Id.errorBtn);
            var showQrButton = errorLayout.RequireView<Button>(Resource.Id.button_show_qr);
            var okButton = emptyLayout.RequireView<Button>(Resource.Id.ok_button);
            var emptyTitle = emptyLayout.RequireView<TextView>(Resource.Id.errorMessage);

            // The list sits outside the switch; with products it shows alone, the panels cover
            // the loading, a failure and an empty result.
            var visibilitySwitch = new VisibilitySwitch<VisualState>(VisualState.Content)
            {
                { VisualState.Placeholder, progress },
                { VisualState.Error, isEmptyOrError, errorLayout },
                { VisualState.Empty, isEmptyOrError, emptyLayout }
            };

            // ViewModel.State picks the visible panel. The OK button in the empty panel fires
            // NavigateBackCommand, which OnViewCreated routes to the navigation-button handler.
            new EBinding
            {
                { () => errorMessage.Text == ViewModel.ErrorTitle },
                { () => errorHint.Text == ViewModel.ErrorMessage },
                { () => okButton.Text == ViewModel.OkEmptyText },
                { () => emptyTitle.Text == ViewModel.EmptyOffersText },
                { () => visibilitySwitch.SwitchState(ViewModel.State) },
                { () => showQrButton.Visibility == ViewModel.IsCodeAvailable.ToVisibility() },
                { errorButton, "Click", ViewModel.Retry },
                { okButton, "Click", ViewModel.NavigateBackCommand.Trigger },
                { showQrButton, "Click", () => Show<LoyaltyCardPdf417PortraitFragment>() },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        /// <summary>
        /// Removes the listener that SetupProductList added, so a destroyed view stops reporting
        /// item visibility to the view model.
        /// </summary>
        public override void OnDestroyView()
        {
            _productList.RemoveOnScrollListener(_scrollListener);
            base.OnDestroyView();
        }

        /// <summary>
        /// Called by the products adapter on each bind. The click handler is tied to the per-bind
        /// disposable, so it is detached when that disposable is disposed and does not pile up on a
        /// recycled holder.
        /// </summary>
        private void OnBindCategory(ProductItemViewHolder vh, ProductItemViewModel vm, int position,
            System.Reactive.Disposables.CompositeDisposable disposable)
        {
            vh.AddFragmentManager(ParentFragmentManager);
            vh.BindData(ViewModel, vm, disposable, ViewModel.ShowQtyDialogCommand);

            vh.ItemView.Click += new DisposableDelegate<EventHandler>(
                (_, __) => ViewModel.NavigateToDetails(vm),
                h => vh.ItemView.Click -= h).AddTo(disposable);
        }

        /// <summary>
        /// The search screen is added over main_container and put on the back stack, so Back
        /// removes it and shows this list again.
        /// </summary>
        private void OnOpenSearch(View obj) =>
            ParentFragmentManager.BeginTransaction()
                .Add<SearchProductsResultFragment>(this, null, null, Resource.Id.main_container)
                .AddToBackStack(null)
                .Commit();

        /// <summary>
        /// The sort dialog is built through the fragment factory, gets the token as its arguments
        /// and has this fragment as its target, which links its result to OnResult.
        /// </summary>
        private void OnOpenSort(BrokerToken parameter)
        {
            var fragment = ParentFragmentManager
                .FragmentFactory.Instantiate<ProductsOrderDialogFragment>();

            fragment.Arguments = parameter.ToNavBundle();
            fragment.SetTargetFragment(this, default);
            fragment.Show(ParentFragmentManager, null);
        }

        /// <summary>
        /// Same flow as sorting, with the filters dialog.
        /// </summary>
        private void OnOpenFilters(BrokerToken parameter)
        {
            var fragment = ParentFragmentManager
                .FragmentFactory.Instantiate<ProductsFiltersDialogFragment>();

            fragment.Arguments = parameter.ToNavBundle();
            fragment.SetTargetFragment(this, default);
            fragment.Show(ParentFragmentManager, null);
        }

        /// <summary>
        /// The request code is ignored. The overload is chosen by the value type: a sort type here,
        /// and a list of strings for filters below.
        /// </summary>
        public void OnResult(int requestCode, ProductSortType value) => ViewModel.OnSortSelected(value);

        public void OnResult(int requestCode, List<string> value) => ViewModel.OnFiltersSelected(value);

        /// <summary>
        /// A sparse adapter wraps the products adapter and inserts the banners at position 0 and
        /// the recommendations at position 1 before the products. The grid has two columns, the
        /// first two rows span both columns, and the products fill one cell each.
        /// </summary>
        private void SetupProductList()
        {
            _scrollListener = new ProductsScrollListener();
            // Reports each item index that becomes visible to the view model. The handler is
            // detached when the view is destroyed.
            _scrollListener.VisibilityChanged += new DisposableDelegate<Action<int>>(
                index => ViewModel.OnViewItem(index),
                h => _scrollListener.VisibilityChanged -= h).AutoDisposeOnDestroy(ViewLifecycleOwner);

            _productList.AddOnScrollListener(_scrollListener);

            var productsAdapter = new ObservableRecyclerAdapter<ProductItemViewModel, ProductItemViewHolder>
            {

                CellLayoutId = Resource.Layout.TileProduct,
                BindViewHolderDelegate = OnBindCategory,
                DataSource = ViewModel.Products,
            };

            // Disposes the view holders' resources when the view lifecycle ends.
            productsAdapter.DisposeViewHolders().AutoDisposeOnDestroy(ViewLifecycleOwner);

            var sparseAdapter = new ViewSparsedRecycler.ViewSparseRecyclerAdapter(productsAdapter);

            _banners = new BannersInCategory(Context, banner => ViewModel.OnBannerClicked(banner));
            sparseAdapter.AddView(_banners, () => 0, 0);

            var recommendationView = new RecommendationsView(Context);
            recommendationView.SetPaddingDp(0, 0, 0, 0);

            recommendationView.SetupWithRecyclerView(ViewModel, ViewModel.Recommendations, ViewLifecycleOwner, _productList);

            #region Show all
            int GetSideMargin()
            {
                // Centres a content width of 324 + 20 dp on the screen. On a 360 dp screen, (360 −
                // 344) / 2 = 8. On a 320 dp screen the result is −12, which is clamped to 0.
                var margin = (Converter.PxToDp(Activity.GetScreenWidthInPixels()) - 324 - 20) / 2;

                if (margin < 0)
                    return 0;

                return margin;
            }

            var sideMargin = GetSideMargin();

            var horizontalProducts = recommendationView.FindViewById(Resource.Id.list_products);
            // The left side gets 2 dp more than the right. The strip may not contain this list, so
            // the calls are null-conditional.
            horizontalProducts?.SetPaddingDp(sideMargin + 2, 10, sideMargin, 19);
            horizontalProducts?.SetBackgroundColor(new global::Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(RequireContext(), Resource.Color.colorBrownishGray)));

            var recommendationsShowAll = recommendationView.FindViewById(Resource.Id.showAll);
            recommendationsShowAll.Visibility = ViewStates.Visible;

            #endregion

            // The returned holder is the one whose visibility and padding the recommendations
            // subscription changes later.
            _recommendationsViewHolder = sparseAdapter.AddView(recommendationView, () => 1, 0);
            _recommendationsViewHolder.ItemView.SetPaddingDp(0, 0, 0, 20);

            var gridLayout = new GridLayoutManager(Context, 2);
            // Positions 0 and 1 are the banner and recommendations rows, so they take both
            // columns.
            gridLayout.SetSpanSizeLookup(new ViewSparsedRecycler.DelegateSpanSizeLookup(
                pos => pos == 0 || pos == 1 ? 2 : 1));

            _productList.SetAdapter(sparseAdapter);
            _productList.SetLayoutManager(gridLayout);

            _productList.SetOnLoadMoreListener(new OnLoadMoreListener(() => ViewModel.LoadNextPage()));
            // The spacing uses a 10 dp gap and the same side margin. The i > 1 predicate leaves
            // out the two full-width rows.
            _productList.AddItemDecoration(new GridSpacesItemDecoration(
                10, GetSideMargin(), i => i > 1, true));

            // The list starts out assuming more pages, so scrolling to the end can call
            // LoadNextPage.
            _productList.HasNextPage = true;
        }

        /// <summary>
        /// Delegates to the shared static dialog helper, using this fragment's inflater and
        /// context.
        /// </summary>
        private void ShowQtyInputDialog(ProductItemViewModel vm)
        {
            ProductItemViewHolder.ShowQtyInputDialog(vm, LayoutInflater, Context);
        }
    }

}
