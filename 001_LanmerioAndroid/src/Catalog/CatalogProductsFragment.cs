/*
 * Shows a category's products in a two-column grid, with a sales-banner row and a recommendations
 * row above the products, and connects search, sort, filters, loading and error states to a
 * CatalogProductsViewModel. OnCreate adds one subscription that lasts for the whole fragment.
 * OnViewCreated finds the views and builds the list through SetupProductList, then subscribes to
 * view-model commands tied to the view lifecycle. SetupProductList stores the scroll listener,
 * banner view and recommendation views in fields. The later collection-change handlers resize and
 * hide those views, and OnDestroyView detaches the listener. SetupProductList runs before those
 * subscriptions, so the fields are set by the time the handlers read them.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog.Search;
using Lanmerio.Android.Common;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Android.Promotions;
using Lanmerio.Android.Recommendations;
using Lanmerio.Android.Reviews;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Recommendations.ViewModels;
using Google.Android.Material.AppBar;
using AndroidX.Fragment.App;
using AsyncAwaitBestPractices;
using EBind;
using VisibilitySwitch;
using ViewSparsedRecycler;
using Lanmerio.Common.Ecom.Products;

namespace Lanmerio.Android.Catalog
{
    /// <summary>
    /// The view model is built lazily by the base class through the factory passed to the
    /// constructor.
    /// </summary>
    internal sealed class CatalogProductsFragment : BaseToolbarFragment<CatalogProductsViewModel>
    {
        /// <summary>
        /// Sizes in dp. This value is also subtracted from the screen width when GetSideMargin
        /// computes the grid's side margin.
        /// </summary>
        private const int RECOMMENDATIONS_PADDING_BOTTOM = 20;
        private const int RECOMMENDATIONS_RECYCLER_PADDING_TOP = 10;
        private const int RECOMMENDATIONS_RECYCLER_PADDING_BOTTOM = 19;
        private const int ITEM_MARGIN = 10;

        /// <summary>
        /// Kept in a field so OnDestroyView can detach it from the list.
        /// </summary>
        private ProductsScrollListener _scrollListener;
        private EndlessRecyclerView _productList;
        /// <summary>
        /// Holder of the recommendations row in the sparse adapter, kept so the recommendations
        /// subscription can hide it or change its padding.
        /// </summary>
        private RecyclerView.ViewHolder _recommendationsViewHolder;
        private View _recommendationRecycler;
        private BannersInCategory _banners;

        /// <summary>
        /// The factory receives the fragment itself, so the view model's parameter comes from that
        /// fragment's navigation token rather than from anything captured at construction.
        /// </summary>
        public CatalogProductsFragment(Func<BrokerToken, CatalogProductsViewModel> newViewModel) : base(thisFragment =>
        {
            var parameter = thisFragment.RequireNavToken();
            return newViewModel(parameter);
        })
        {
        }

        protected override int LayoutId => Resource.Layout.list_products_fragment;

        protected override bool HasNavigationButton()
        {
            return true;
        }

        protected override bool HasRightButton()
        {
            return true;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribed with the fragment as owner instead of ViewLifecycleOwner, so banner-rules
            // navigation stays wired while the view is recreated.
            ViewModel.OpenBannerRulesCommand.SafeSubscribe(NavigateTo<WebFragment, WebViewModel.Parameter>, this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var container = view.RequireView<FrameLayout>(Resource.Id.container);
            var appBarLayout = view.RequireView<AppBarLayout>(Resource.Id.appBarLayout);
            var productList = _productList = view.RequireView<EndlessRecyclerView>(Resource.Id.productList);
            var searchView = view.RequireView<SearchView>(Resource.Id.searchView);
            var sortButton = view.RequireView<View>(Resource.Id.sort_button);
            var filtersButton = view.RequireView<View>(Resource.Id.filters_button);
            var filtersBadge = view.RequireView<View>(Resource.Id.filters_badge);
            var appBarSeparator = view.RequireView<View>(Resource.Id.appbar_separator);

            // Position 0 is the banner row, so the go-to-top button scrolls past every product
            // back to the banners.
            container.AddGoToTopButton(productList, () => productList.SmoothScrollToPosition(0), ViewLifecycleOwner);

            // A null title becomes an empty toolbar title.
            ToolbarTitle = ViewModel.Title ?? string.Empty;

            ConfigureProgressAndError(view);

            SetupProductList(productList);
            searchView.QueryHint = ViewModel.SearchPlaceholder;

            searchView.SetOnClickListener(new ViewOnClickListener(OnOpenSearch));

            // Visibility bindings follow the view model's flags, and the two click bindings
            // trigger the sort and filter commands; all of them are disposed with the view
            // lifecycle.
            new EBinding
            {
                {
                    () => filtersButton.Visibility == ViewModel.IsFilteringAvailable.BoolToVisible()
                },
                {
                    () => filtersBadge.Visibility == ViewModel.IsFiltersButtonBadgeVisible.BoolToVisible()
                },
                {
                    () => sortButton.Visibility == ViewModel.IsSortButtonVisible.BoolToVisible()
                },
                {
                    sortButton, nameof(View.Click), () => ViewModel.SortCommand.Trigger()
                },
                {
                    filtersButton, nameof(View.Click), () => ViewModel.FiltersCommand.Trigger()
                }
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);

            // Scrolls back to the top whenever the product list is reset, for example after new
            // sorting or filters.
            ViewModel.OnItemsResetCommand.SafeSubscribe(_ => { productList?.SmoothScrollToPosition(0); },
                ViewLifecycleOwner);

            ViewModel.NavigateToProductDetailsCommand.SafeSubscribe(NavigateTo<ProductDetailsFragment, ProductDetailsViewModel.Parameter>, ViewLifecycleOwner);
            ViewModel.OpenReviewsCommand.SafeSubscribe(p =>
            {
                NavigateTo<ProductReviewsFragment, ProductReviewsViewModel.Parameter>(p);
            }, ViewLifecycleOwner);

            ViewModel.NavigateBackCommand.SafeSubscribe(_ => { OnNavigationButtonClick(); }, ViewLifecycleOwner);
            ViewModel.OpenSortCommand.SafeSubscribe(OnOpenSort, ViewLifecycleOwner);
            // Filters open as a shown fragment; the returned task is fired and forgotten, so a
            // failure there does not reach this handler.
            ViewModel.OpenFiltersCommand.SafeSubscribe(p => { ShowAsync<ProductsFiltersFragment, BrokerToken>(p).SafeFireAndForget(); }, ViewLifecycleOwner);
            // Runs for every change to the recommendation sections, and once at subscription via
            // StartWithDefault, so the initial layout matches the data.
            ViewModel.Recommendations.Sections.CollectionChangedAsObservable().StartWithDefault(1).SafeSubscribe(_ =>
            {
                var hasRecomms = ViewModel.Recommendations.HasItems;
                if (_recommendationsViewHolder != null)
                {
                    _recommendationsViewHolder.ItemView.Visibility = hasRecomms.BoolToVisible();
                    // With recommendations the row gets 20 dp bottom padding; without them it gets
                    // 10 dp, the same value SetupProductList gives the recommendations view
                    // itself.
                    _recommendationsViewHolder.ItemView.SetPaddingDp(0, 0, 0, hasRecomms ? RECOMMENDATIONS_PADDING_BOTTOM : RECOMMENDATIONS_RECYCLER_PADDING_TOP);
                }

                if (_recommendationRecycler != null)
                {
                    _recommendationRecycler.Visibility = hasRecomms.BoolToVisible();
                    // Top and bottom padding are 10 dp and 19 dp when recommendations exist and 0
                    // otherwise; the side padding set in SetupProductList is kept.
                    _recommendationRecycler.SetPadding(_recommendationRecycler.PaddingLeft,
                        hasRecomms ? Converter.DpToPx(RECOMMENDATIONS_RECYCLER_PADDING_TOP) : 0,
                        _recommendationRecycler.PaddingRight,
                        hasRecomms ? Converter.DpToPx(RECOMMENDATIONS_RECYCLER_PADDING_BOTTOM) : 0
                    );
                }

                // The app bar separator appears only when the recommendations row is hidden.
                appBarSeparator.Visibility = (!hasRecomms).BoolToVisible();
            }, ViewLifecycleOwner);
            // Re-syncs the banner view with the sales banner list on each change and once at
            // start; the null check covers the view not yet existing.
            ViewModel.SalesBannerList.CollectionChangedAsObservable().StartWithDefault(1)
                .SafeSubscribe(_ => _banners?.SyncBanners(ViewModel.SalesBannerList, ViewLifecycleOwner),
                    ViewLifecycleOwner);

            // Quantity dialogs from product cells and from recommendations both go to the same
            // static dialog helper.
            ViewModel.ShowQtyDialogCommand.SafeSubscribe(ShowQtyInputDialog, ViewLifecycleOwner);
            ViewModel.Recommendations.ShowQtyDialogCommand.SafeSubscribe(ShowQtyInputDialog, ViewLifecycleOwner);

            ViewModel.Recommendations.ShowAllCommand.SafeSubscribe(NavigateTo<StaticProductListFragment, StaticProductListViewModel.Parameter>, ViewLifecycleOwner);

            ViewModel.Recommendations.NavigateToProductCommand.SafeSubscribe(NavigateTo<ProductDetailsFragment, ProductDetailsViewModel.Parameter>, ViewLifecycleOwner);
            ViewModel.Recommendations.OpenReviewsCommand.SafeSubscribe(p =>
            {
                NavigateTo<ProductReviewsFragment, ProductReviewsViewModel.Parameter>(p);
            }, ViewLifecycleOwner);
        }

        /// <summary>
        /// Shows exactly one of content, progress or error, chosen by ViewModel.State, and fills
        /// the error texts from the view model.
        /// </summary>
        private void ConfigureProgressAndError(View view)
        {
            var containerContent = view.FindViewById(Resource.Id.container);
            var progressBar = view.FindViewById(Resource.Id.progress);
            var errorView = view.FindViewById(Resource.Id.container_error);
            var errorMessage = errorView.FindViewById<TextView>(Resource.Id.errorMessage);
            var errorHint = errorView.FindViewById<TextView>(Resource.Id.errorHint);
            var errorButton = errorView.FindViewById<Button>(Resource.Id.errorButton);
            var showQrButton = errorView.RequireView<Button>(Resource.Id.showQr);
            // Starts from the default VisualState until the binding pushes the view model's state.
            var visibilitySwitch = new VisibilitySwitch<VisualState>(default)
            {
                { VisualState.CONTENT, containerContent },
                { VisualState.LOADING, progressBar },
                { VisualState.ERROR, errorView }
            };
            
            new EBinding()
            {
                {
                    () => errorMessage.Text == ViewModel.ErrorTitle
                },
                {
                    () => errorHint.Text == ViewModel.ErrorMessage
                },
                {
                    () => showQrButton.Visibility == ViewModel.IsAuthorized.ToVisibility()
                },
                {
                    () => visibilitySwitch.SwitchState(ViewModel.State)
                },
                {
                    // The retry button calls ViewModel.Retry directly.
                    errorButton, nameof(View.Click), ViewModel.Retry
                },
                {
                    showQrButton, nameof(View.Click), () => Show<LoyaltyCardPdf417PortraitFragment>()
                }
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        public override void OnDestroyView()
        {
            // Detaches the listener before the base class tears the view down, so a destroyed list
            // keeps no reference to it.
            _productList?.RemoveOnScrollListener(_scrollListener);
            base.OnDestroyView();
        }

        /// <summary>
        /// Called for each bound cell; the click handler goes into the per-bind disposable, so it
        /// is removed when that disposable is disposed and rebound holders do not stack handlers.
        /// </summary>
        private void OnBindCategory(ProductItemViewHolder vh, ProductItemViewModel vm, int position, CompositeDisposable disposable)
        {
            vh.AddFragmentManager(ParentFragmentManager);
            vh.BindData(ViewModel, vm, disposable, ViewModel.ShowQtyDialogCommand);
            vh.ItemView.Click += new DisposableDelegate<EventHandler>((s, e) => ViewModel.NavigateToDetails(vm), h => vh.ItemView.Click -= h).AddTo(disposable);
        }

        private void OnOpenSearch(View obj)
        {
            // Search results are added over container_fragment and pushed on the back stack, so
            // Back removes them and returns to this list.
            ParentFragmentManager
                .BeginTransaction()
                .Add<SearchProductsResultFragment>(this, containerViewId: Resource.Id.container_fragment)
                .AddToBackStack(null)
                .Commit();

        }

        /// <summary>
        /// The sort dialog gets the broker token as its arguments and this fragment as its target,
        /// with request code 0.
        /// </summary>
        private void OnOpenSort(BrokerToken parameter)
        {
            var dialogFragment = ParentFragmentManager.FragmentFactory.Instantiate<ProductsOrderDialogFragment>();
            dialogFragment.Arguments = parameter.ToNavBundle();
            dialogFragment.SetTargetFragment(this, 0);
            dialogFragment.Show(ParentFragmentManager, null);
        }

        private void SetupProductList(EndlessRecyclerView productList)
        {
            // Each visibility change reports the item index to ViewModel.OnViewItem; the handler
            // is unhooked when the view is destroyed.
            _scrollListener = new ProductsScrollListener();
            _scrollListener.VisibilityChanged += new DisposableDelegate<System.Action<int>>(index => { ViewModel.OnViewItem(index); },
                    h => _scrollListener.VisibilityChanged -= h)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
            productList.AddOnScrollListener(_scrollListener);

            var productsAdapter = new ObservableRecyclerAdapter<ProductItemViewModel, ProductItemViewHolder>()
            {
                CellLayoutId = Resource.Layout.product_list_item_layout,
                BindViewHolderDelegate = OnBindCategory,
                DataSource = ViewModel.Products
            };
            // View holders created by this adapter are disposed along with the view lifecycle.
            productsAdapter.DisposeViewHolders().AutoDisposeOnDestroy(ViewLifecycleOwner);

            // Wraps the product adapter so extra views can be inserted at fixed positions ahead of
            // the products.
            var viewSparseAdapter = new ViewSparseRecyclerAdapter(productsAdapter);

            _banners = new BannersInCategory(Context, banner => ViewModel.OnBannerClicked(banner));
            // Banners are placed at adapter position 0.
            viewSparseAdapter.AddView(_banners, () => 0, 0);

            var recommView = new RecommendationsView(Context);
            recommView.SetPaddingDp(0, 0, 0, RECOMMENDATIONS_RECYCLER_PADDING_TOP);
            recommView.SetupWithRecyclerView(ViewModel, ViewModel.Recommendations, ViewLifecycleOwner, productList);

            var margin = GetSideMargin();
            _recommendationRecycler = recommView.RequireView<View>(Resource.Id.recommendation_products_list);
            // The left padding is 2 dp wider than the right side margin.
            _recommendationRecycler.SetPaddingDp(
                margin + 2,
                RECOMMENDATIONS_RECYCLER_PADDING_TOP,
                margin,
                RECOMMENDATIONS_RECYCLER_PADDING_BOTTOM
            );
            _recommendationRecycler.SetBackgroundColor(
                new Color(ContextCompat.GetColor(RequireContext(), Resource.Color.recommendationsBackground)));

            recommView.RequireView<View>(Resource.Id.arrow).Visibility = ViewStates.Visible;

            // Recommendations are placed at position 1, right after the banners.
            _recommendationsViewHolder = viewSparseAdapter.AddView(recommView, () => 1, 0);
            _recommendationsViewHolder.ItemView.SetPaddingDp(0, 0, 0, RECOMMENDATIONS_PADDING_BOTTOM);

            var gridLayoutManager = new GridLayoutManager(Context, 2);
            // Positions 0 and 1 (banners and recommendations) span both columns; each product
            // takes one span, so products appear two per row.
            gridLayoutManager.SetSpanSizeLookup(new DelegateSpanSizeLookup(pos => pos == 0 || pos == 1 ? 2 : 1));

            productList.SetAdapter(viewSparseAdapter);
            productList.SetLayoutManager(gridLayoutManager);
            productList.SetOnLoadMoreListener(new OnLoadMoreListener(() => { ViewModel.LoadNextPage(); }));
            // Spacing applies only to indices above 1, so the two full-width rows get no grid
            // gaps.
            productList.AddItemDecoration(new GridSpacesItemDecoration(ITEM_MARGIN, margin, i => i > 1, true));
            // Starts by assuming more pages exist, so scrolling to the end asks the view model for
            // the next page.
            productList.HasNextPage = true;

            int GetSideMargin()
            {
                var width = Activity.GetScreenWidthInPixels();
                // Integer math in dp: a 400 dp screen gives (400 - 324 - 20) / 2 = 28, and a 361
                // dp screen gives 17 / 2 = 8.
                var rightMargin = (width.PxToDp() - 324 - RECOMMENDATIONS_PADDING_BOTTOM) / 2;

                // Screens narrower than 344 dp give a negative result, which is clamped to 0.
                if (rightMargin < 0)
                    return 0;

                return rightMargin;
            }
        }

        /// <summary>
        /// Forwards to the static dialog helper on ProductItemViewHolder, using this fragment's
        /// inflater and context.
        /// </summary>
        private void ShowQtyInputDialog(ProductItemViewModel vm)
        {
            ProductItemViewHolder.ShowQtyInputDialog(vm, LayoutInflater, Context);
        }
    }
}
