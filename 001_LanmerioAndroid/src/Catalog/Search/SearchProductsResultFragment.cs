/*
 * Shows product search results as a two-column grid, with a recommendations block appended after
 * the last product, plus an empty state, a horizontal row of autofill hints and filter and sort
 * buttons. OnViewCreated looks up the views, has SetupRecyclerView build the grid, and then ties
 * view properties and clicks to the view model through an EBinding. The view model's commands are
 * subscribed so they trigger navigation, dialogs and back-stack pops. Every binding and
 * subscription is tied to ViewLifecycleOwner, so it ends with the fragment's view. If there are no
 * results when the view is created, the search form is opened after a short delay.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Recommendations;
using Lanmerio.Android.Reviews;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Ecom.Search;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Extensions;
using AsyncAwaitBestPractices;
using EBind;
using Google.Android.Material.AppBar;
using ViewSparsedRecycler;
using VisibilitySwitch;

namespace Lanmerio.Android.Catalog.Search;

/// <summary>
/// Gets its view model from the factory passed to the base class and uses the layout given by
/// LayoutId.
/// </summary>
internal sealed class SearchProductsResultFragment : BaseToolbarFragment<SearchProductsResultViewModel>
{
    protected override int LayoutId => Resource.Layout.Fragment_SearchProductsResult;

    /// <summary>
    /// Both views are stored as fields because lambdas created in OnViewCreated and
    /// SetupRecyclerView use them after setup returns.
    /// </summary>
    private ViewGroup _searchView;
    private RecyclerView _productList;

    public SearchProductsResultFragment(Func<AndroidX.Fragment.App.Fragment, SearchProductsResultViewModel> newViewModel)
        : base(newViewModel)
    {
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        _searchView = view.FindViewById<ViewGroup>(Resource.Id.SearchView);
        var searchView = _searchView.RequireView<SearchView>(Resource.Id.SearchEditText);
        var searchEditText = searchView.RequireView<EditText>(Resource.Id.search_src_text);
        View clearButton = _searchView.RequireView(Resource.Id.SearchClearImageView);

        TextView cancelButton = _searchView.RequireView<TextView>(Resource.Id.SearchCancelTextView);
        _productList = view.FindViewById<RecyclerView>(Resource.Id.ProductList);
        CoordinatorLayout coordinator = view.FindViewById<CoordinatorLayout>(Resource.Id.FilterToolbar_CoordinatorLayout);
        ViewGroup loadingScreen = coordinator.RequireView<ViewGroup>(Resource.Id.LoadingLayout);
        TextView productsCountText = loadingScreen.RequireView<TextView>(Resource.Id.ProductsCount_TextView);
        var emptyStateViewGroup = view.FindViewById<AndroidX.Core.Widget.NestedScrollView>(Resource.Id.EmptyState_NestedScrollView);
        var emptyStateIcon = view.FindViewById<View>(Resource.Id.EmptyState_ImageView);
        var emptyStateTitle = view.FindViewById<TextView>(Resource.Id.EmptyState_TitleTextView);
        var emptyStateSubtitle = view.FindViewById<TextView>(Resource.Id.EmptyState_TextViewSubtitle);
        var emptyStateButton = view.RequireView<Button>(Resource.Id.EmptyState_Button);
        View filtersButton = view.RequireView(Resource.Id.Filters_FrameLayout);
        View filtersButtonBadge = view.RequireView(Resource.Id.Filters_ImageView);
        View sortsButton = view.RequireView(Resource.Id.Sorts_ImageView);
        var autohintsRecyclerView = view.RequireView<RecyclerView>(Resource.Id.AutoHintList_RecyclerView);
        var contentAppBarLayout = view.RequireView<AppBarLayout>(Resource.Id.AppBarLayout);
        
        // Adds a go-to-top button inside the coordinator that smoothly scrolls the list back to
        // position 0.
        _productList.AddGoToTopButton(coordinator, () => _productList.SmoothScrollToPosition(0), ViewLifecycleOwner);
        searchView.QueryHint = ViewModel.SearchPlaceholder;
        // Passing false as the second argument only sets the text and does not submit the query.
        searchView.SetQuery(ViewModel.SearchQuery, false);
        searchEditText.Ellipsize = TextUtils.TruncateAt.End;
        // Putting the cursor at index 0 keeps the start of a long query visible, while the end is
        // cut off with an ellipsis.
        searchEditText.SetSelection(0);

        cancelButton.Text = ViewModel.CancelButton;

        var recommendationsView = view.FindViewById<RecommendationsView>(Resource.Id.SearchResults_RecommendationsView);

        // This returns the inner product adapter, not the sparse wrapper, so the binding below can
        // swap its DataSource when the results collection is replaced.
        var adapter = SetupRecyclerView(_productList);

        autohintsRecyclerView.SetLayoutManager(new LinearLayoutManager(Context, (int)Orientation.Horizontal, false));
        autohintsRecyclerView.SetAdapter(new ObservableRecyclerAdapter<SearchAutofillItemViewModel, CachingViewHolder>()
        {
            DataSource = ViewModel.Autofills,
            CellLayoutId = Resource.Layout.Holder_Autocomplete,
            BindViewHolderDelegate = OnBindAutohint
        });

        emptyStateTitle.Text = ViewModel.EmptySearchTitle;
        emptyStateSubtitle.Text = ViewModel.EmptySearchSubtitle;
        emptyStateButton.Text = ViewModel.EmptySearchButton;

        Activity.Window.HideKeyboardOnTouchOutside(_searchView, ViewLifecycleOwner);

        // Each visual state is mapped to the view that should be visible in it, and the switch
        // starts from the view model's current state.
        var viewSwitch = new VisibilitySwitch<SearchVisualState>(ViewModel.SearchState);
        viewSwitch.Add(SearchVisualState.ListOfProducts, coordinator);
        viewSwitch.Add(SearchVisualState.LoadingProducts, emptyStateIcon);
        viewSwitch.Add(SearchVisualState.EmptyProducts, emptyStateViewGroup);

        // The lambdas with == copy the view model value into the view property and do so again on
        // change; the click entries trigger commands. All of them are disposed with the view
        // lifecycle.
        new EBinding()
            .Add(() => viewSwitch.SwitchState(ViewModel.SearchState))
            .Add(() => adapter.DataSource == ViewModel.SearchProductResults)
            .Add(() => searchView.SetQuery(ViewModel.SearchQuery, false))
            .Add(() => productsCountText.Text == ViewModel.ProductCountText)
            .Add(() => clearButton.Visibility == (!string.IsNullOrEmpty(ViewModel.SearchQuery)).ToVisibility())
            .Add(() => filtersButton.Visibility == ViewModel.FiltersAvailable.ToVisibility())
            .Add(() => filtersButtonBadge.Visibility == ViewModel.FiltersSelected.ToVisibility())
            .Add(() => autohintsRecyclerView.Visibility == ViewModel.AutofillsAvailable.ToVisibility())
            .Add(clearButton, nameof(View.Click), () => ViewModel.OpenSearchFormWithClearCommand.Trigger())
            .Add(searchView, nameof(View.Click), () => ViewModel.OpenSearchFormCommand.Trigger(ViewModel.SearchQuery))
            .Add(emptyStateButton, nameof(View.Click), () => ViewModel.OpenSearchFormWithClearCommand.Trigger())
            .Add(cancelButton, nameof(View.Click), () => ViewModel.CloseCommand.Trigger())
            .Add(filtersButton, nameof(View.Click), () => ViewModel.OpenSearchFiltersCommand.Trigger())
            .Add(sortsButton, nameof(View.Click), () => ViewModel.OpenSearchSortsCommand.Trigger())
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // This second recommendations view belongs to the empty state and is fed
        // EmptyRecommendations. It is hidden whenever that set is empty.
        recommendationsView.Setup(ViewModel, ViewModel.EmptyRecommendations, ViewLifecycleOwner, _ => ViewModel.WhenEmptyState);
        recommendationsView.HideWhenEmpty(ViewModel.EmptyRecommendations, ViewLifecycleOwner);

        // The binding above calls SetQuery whenever the query changes, so the cursor is moved back
        // to the start each time.
        ViewModel.OnPropertyChanges(x => x.SearchQuery)
            .SafeSubscribe(_ => searchEditText.SetSelection(0), ViewLifecycleOwner);

        ViewModel.NavigateToDetailsCommand.SafeSubscribe(NavigateToProduct, ViewLifecycleOwner);

        ViewModel.OpenReviewsCommand.SafeSubscribe(p => NavigateTo<ProductReviewsFragment, ProductReviewsViewModel.Parameter>(p), ViewLifecycleOwner);
        ViewModel.Recommendations.ShowAllCommand.SafeSubscribe(GoToStaticList, ViewLifecycleOwner);
        ViewModel.Recommendations.NavigateToProductCommand.SafeSubscribe(NavigateToProduct, ViewLifecycleOwner);
        ViewModel.Recommendations.ShowQtyDialogCommand.SafeSubscribe(ShowQtyInputDialog, ViewLifecycleOwner);
        ViewModel.Recommendations.OpenReviewsCommand.SafeSubscribe(p => NavigateTo<ProductReviewsFragment, ProductReviewsViewModel.Parameter>(p), ViewLifecycleOwner);
        ViewModel.EmptyRecommendations.ShowAllCommand.SafeSubscribe(GoToStaticList, ViewLifecycleOwner);
        ViewModel.EmptyRecommendations.NavigateToProductCommand.SafeSubscribe(NavigateToProduct, ViewLifecycleOwner);
        // A plain close pops one back-stack entry; the full close below removes this fragment and
        // everything stacked above it.
        ViewModel.CloseCommand.SafeSubscribe(_ => ParentFragmentManager.PopBackStack(), ViewLifecycleOwner);
        ViewModel.FullCloseCommand.SafeSubscribe(_ => OnFullCloseCommand().SafeFireAndForget(), ViewLifecycleOwner);
        ViewModel.OpenSearchFormCommand.SafeSubscribe(p => NavigateTo<SearchProductsFormFragment, SearchProductsFormViewModel.Parameter>(p, add: true), ViewLifecycleOwner);
        ViewModel.OpenSearchFiltersCommand.SafeSubscribe(_ => Show<SearchProductsFiltersFragment>(), ViewLifecycleOwner);
        ViewModel.OpenSearchSortsCommand.SafeSubscribe(_ => Show<SearchProductsSortsFragment>(), ViewLifecycleOwner);
        ViewModel.ShowQtyDialogCommand.SafeSubscribe(ShowQtyInputDialog, ViewLifecycleOwner);
        
        // StartWithDefault also runs this once at setup. Each new result set scrolls the list to
        // the top and expands the app bar, so new results start fully visible.
        ViewModel.OnPropertyChanges(x => x.SearchProductResults)
            .StartWithDefault()
            .SafeSubscribe(
                r =>
                {
                    _productList.ScrollToPosition(0);
                    contentAppBarLayout.SetExpanded(true);
                },
                ViewLifecycleOwner);

        // With no results there is nothing to show, so the search form opens. The command is
        // posted to the view 100 ms later instead of being triggered while OnViewCreated is still
        // running.
        if (!ViewModel.SearchProductResults.Any())
        {
            View.PostDelayed(() => ViewModel.OpenSearchFormCommand.Trigger(ViewModel.SearchQuery), 100);
        }
    }

    /// <summary>
    /// Counts the parent's fragments from this one to the end of the list, then pops that many
    /// back-stack entries. For fragments [A, B, this, C], IndexOf gives 2, Skip(2) leaves 2, and
    /// two pops run. If this fragment is not in the list, IndexOf returns -1, Math.Max turns it
    /// into 0, and every fragment is counted.
    /// </summary>
    private async Task OnFullCloseCommand()
    {
        var parentFragmentManager = await this.GetParentFragmentManagerAsync();
        var itemsCount = parentFragmentManager
            .Fragments
            .Skip(Math.Max(0, parentFragmentManager.Fragments.IndexOf(this)))
            .Count();
        
        for (var i = 0; i < itemsCount; i++)
        {
            parentFragmentManager.PopBackStackImmediate();
        }
    }

    /// <summary>
    /// Binds one autofill chip: its text follows the item and a click selects it. The bindings are
    /// added to the holder's disposables so they end with that bind.
    /// </summary>
    private void OnBindAutohint(
        CachingViewHolder viewHolder, SearchAutofillItemViewModel itemViewModel, int index, CompositeDisposable disposables)
    {
        var title = viewHolder.RequireCachedView<TextView>(Resource.Id.AutocompleteText_TextView);

        new EBinding()
            .Add(() => title.Text == itemViewModel.Text)
            .Add(viewHolder.ItemView, nameof(View.Click), () => ViewModel.SelectAutofillItemCommand.Trigger(itemViewModel))
            .AddTo(disposables);
    }

    /// <summary>
    /// Wraps the product adapter in a sparse adapter that inserts a recommendations view at
    /// position ProductCount, that is, right after the last product. The list is laid out in a
    /// two-column grid with the side padding computed below.
    /// </summary>
    private ObservableRecyclerAdapter<ProductItemViewModel, ProductItemViewHolder> SetupRecyclerView(RecyclerView productList)
    {
        var adapter = new ObservableRecyclerAdapter<ProductItemViewModel, ProductItemViewHolder>
        {
            DataSource = ViewModel.SearchProductResults,
            CellLayoutId = Resource.Layout.Holder_ProductGrid,
            BindViewHolderDelegate = OnBindCategory,
        };
        // The adapter's view holders are disposed together with the view lifecycle.
        adapter.DisposeViewHolders().AutoDisposeOnDestroy(ViewLifecycleOwner);

        var sparseAdapter = new ViewSparseRecyclerAdapter(adapter);

        var recommendationsView = new RecommendationsView(Context!);
        recommendationsView.SetupWithRecyclerView(ViewModel, ViewModel.Recommendations, ViewLifecycleOwner, productList);
        recommendationsView.SetPaddingDp(0, 0, 0, 15);
        var highlight = recommendationsView.FindViewById(Resource.Id.Highlight_CardView);
        highlight?.SetPaddingDp(2, 10, 0, 19);
        highlight?.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(RequireContext(), Resource.Color.blackColor)));
        sparseAdapter.AddView(recommendationsView, () => ViewModel.SearchProductResults.Count, 0);

        var layoutManager = new GridLayoutManager(Context, 2);
        
        // Only the last position, which is the recommendations view, spans both columns. For
        // example, 6 products give ItemCount 7, so position 6 gets span 2 and positions 0 to 5 get
        // span 1.
        layoutManager.SetSpanSizeLookup(
            new ViewSparsedRecycler.DelegateSpanSizeLookup(
                position => position == layoutManager.ItemCount - 1 ? 2 : 1));

        // Works in dp despite its name: half of the screen width minus 324 and minus 20. A 400 dp
        // screen gives (400 - 344) / 2 = 28 dp per side. Screens narrower than 344 dp give 0
        // instead of a negative padding.
        int PixelSideDistance()
        {
            var value = (Activity!.GetScreenWidthInPixels().PxToDp() - 324 - 20) / 2;
            if (value < 0) return 0;
            return value;
        }
        
        var pixelsSeparation = PixelSideDistance();
        productList.SetPaddingDp(pixelsSeparation, 20, pixelsSeparation, 20);
        productList.SetAdapter(sparseAdapter);
        productList.SetLayoutManager(layoutManager);
        // A null item animator turns off RecyclerView's add, remove and change animations.
        productList.SetItemAnimator(null);
        // The predicate applies the grid spacing to every item except the last, full-width
        // recommendations view.
        productList.AddItemDecoration(new GridSpacesItemDecoration(10, 0, i => i != layoutManager.ItemCount - 1, false));

        return adapter;
    }

    /// <summary>
    /// Binds one product cell and routes a tap to the product details. The click handler is removed
    /// when the bind's disposable is disposed, so it does not outlive that binding.
    /// </summary>
    private void OnBindCategory(
        ProductItemViewHolder vh, ProductItemViewModel vm, int position, CompositeDisposable disposable)
    {
        vh.AddFragmentManager(ParentFragmentManager);
        vh.BindData(ViewModel, vm, disposable, ViewModel.ShowQtyDialogCommand);
        vh.ItemView.Click += new DisposableDelegate<EventHandler>(
            (s, e) => ViewModel.NavigateToProductDetails(vm),
            h => vh.ItemView.Click -= h).AddTo(disposable);
    }

    private void NavigateToProduct(ProductDetailsViewModel.Parameter parameter)
    {
        NavigateTo<ProductDetailsFragment, ProductDetailsViewModel.Parameter>(parameter, add: true);
    }

    /// <summary>
    /// Hides this fragment and adds the static list, built from the parameter's bundle, in one
    /// transaction. Because the transaction is on the back stack, Back removes the list and shows
    /// this fragment again.
    /// </summary>
    private void GoToStaticList(StaticProductListViewModel.Parameter arg)
    {
        var transaction = ParentFragmentManager.BeginTransaction();
        transaction
            .Hide(this)
            .Add<StaticProductListFragment>(this, arg.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    /// <summary>
    /// Opens the quantity input dialog for a product, whether it was requested from the results
    /// grid or from the recommendations.
    /// </summary>
    private void ShowQtyInputDialog(ProductItemViewModel vm) => ProductItemViewHolder.ShowQtyInputDialog(vm, LayoutInflater, Context!);
}
