/*
 * Shows the catalog's top categories as a three-column grid under a collapsing app bar with a
 * search field. It switches between three panels: the normal catalog, an empty catalog and an
 * error view. The panel and texts follow the view model through bindings. The error view offers
 * retry and, only for authorized users, a loyalty QR button. Taps on categories go to the view
 * model, which answers through NavigateNextCommand or NavigateToProductsCommand. Both lead to a
 * transaction that hides this fragment and adds a category or product screen to catalog_container
 * on the back stack. Search opens its results screen in that same container without hiding the
 * catalog.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Home;
using Google.Android.Material.AppBar;
using Android.Widget;
using Lanmerio.Android.Catalog.Search;
using Lanmerio.Common.Helpers;
using Microsoft.AppCenter.Analytics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using AndroidX.Lifecycle;
using Bumptech.Glide;
using Fragment = AndroidX.Fragment.App.Fragment;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace Lanmerio.Android.Catalog;

internal class UnauthorizedCatalogFragment : BaseToolbarFragment<CatalogViewModel>
{
    /// <summary>
    /// The view model factory is passed to the base unchanged; unlike the other catalog screens it
    /// takes the fragment itself, not a navigation parameter.
    /// </summary>
    public UnauthorizedCatalogFragment(Func<Fragment, CatalogViewModel> newViewModel)
        : base(newViewModel)
    {
    }

    protected override int LayoutId => Resource.Layout.fragment_unauthorized_catalog;

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // Both navigation streams are observed on the main thread because they end in fragment
        // transactions, and both stop on OnDestroy.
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

        var toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Extensions.CatalogResource.ToolbarId);
        var rvCategories = view.FindViewById<RecyclerView>(Extensions.CatalogResource.recyclerViewCategories);
        var searchView = view.FindViewById<SearchView>(Extensions.CatalogResource.Search);
        var appBarLayout = view.FindViewById<AppBarLayout>(Extensions.CatalogResource.appBarLayout);
        var toolbarLabel = view.FindViewById<TextView>(Extensions.CatalogResource.toolbarLabel);
        
        (Activity as AppCompatActivity)?.SetSupportActionBar(toolbar);

        var catalogView = view.FindViewById(Extensions.CatalogResource.Catalog);
        var emptyCatalogView = view.FindViewById(Extensions.CatalogResource.EmptyCatalog);
        var unauthorizedCatalogView = view.FindViewById(Resource.Id.view_error);
        
        var errorMessage = unauthorizedCatalogView.FindViewById<TextView>(Resource.Id.error_message);
        var errorHint = unauthorizedCatalogView.FindViewById<TextView>(Resource.Id.error_hint);
        var retryButton = unauthorizedCatalogView.FindViewById<Button>(Resource.Id.retry_button);
        var showQrButton = unauthorizedCatalogView.FindViewById<Button>(Resource.Id.show_qr_button);
        
        
        // Each state maps to exactly one panel; the binding further down calls SwitchState
        // whenever ViewModel.State changes.
        var visibilitySwitch = new VisibilitySwitch.VisibilitySwitch<VisualState>(default)
        {
            {VisualState.NormalState, catalogView},
            {VisualState.StateEmpty, emptyCatalogView},
            {VisualState.NotAuthorized, unauthorizedCatalogView}
        };
        
        this.ToolbarTitle = ViewModel.Title;
        toolbarLabel.Text = ViewModel.Title;

        rvCategories.SetLayoutManager(new GridLayoutManager(Activity, 3));
        rvCategories.AddItemDecoration(new GridSpacesItemDecoration(8, 0, null, false));

        appBarLayout.AddOnOffsetChangedListener(
            new AppBarStateChangeListener(OnStateChanged));
        
        // Called once by hand so the toolbar title label starts hidden, before the app bar reports
        // any offset.
        OnStateChanged(AppBarStateChangeListener.State.Expanded);
        
        // No DataSource is set here; the binding below assigns ViewModel.TopCategories and
        // reassigns it whenever that property changes.
        var categoryAdapter = new ObservableRecyclerAdapter<CategoryItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.item_category,
            BindViewHolderDelegate = OnBindCategory,
            ClickCallback = OnCategoryItemClick,
        };

        rvCategories.SetAdapter(categoryAdapter);
        
        searchView.QueryHint = ViewModel.SearchPlaceholder;
        // The search view acts only as a button: a click opens the search results screen instead
        // of typing in place.
        searchView.SetOnClickListener(new ViewOnClickListener(OnOpenSearch));

        var binding = new EBind.EBinding();

        binding.Add(() => errorMessage.Text == ViewModel.ErrorTitle);
        binding.Add(() => errorHint.Text == ViewModel.ErrorMessage);

        binding.Add(EBind.EqualityFlag.OneWay);
        binding.Add(() => visibilitySwitch.SwitchState(ViewModel.State));
        
        binding.Add(() => categoryAdapter.DataSource == ViewModel.TopCategories);
        
        binding.Add(retryButton, nameof(retryButton.Click), ViewModel.Retry);
        binding.Add(showQrButton, nameof(showQrButton.Click), () => Show<LoyaltyCardPdf417PortraitFragment>());
        
        // The QR button is shown only while the user is authorized, even though it sits on the
        // error view.
        binding.Add(() => showQrButton.SetVisibility(ViewModel.IsAuthorized));
        
        // All bindings are released with the view lifecycle, so a recreated view starts with a
        // fresh set.
        binding.AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
    }

    void OnStateChanged(AppBarStateChangeListener.State state)
    {
        // ToolbarTitleLabel may be null, in which case state changes are ignored; otherwise the
        // label shows only when the app bar is fully collapsed, and Gone for any other state.
        if (ToolbarTitleLabel is not null)
        {
            ToolbarTitleLabel.Visibility = (state == AppBarStateChangeListener.State.Collapsed)
                ? ViewStates.Visible
                : ViewStates.Gone;
        }
    }

    private void OnCategoryItemClick(CachingViewHolder vh, CategoryItemViewModel vm, int arg3)
    {
        ViewModel.NavigateToCategory(vm);
    }
    
    /// <summary>
    /// Rows are recycled, so any pending Glide load is cleared first; otherwise a slower image from
    /// an earlier row could land on this one. The placeholder then shows until something replaces
    /// it. A local image for the category type wins and returns early. Only without one is the
    /// remote TopCategoryImageUrl loaded, and a blank URL leaves the placeholder.
    /// </summary>
    void OnBindCategory(CachingViewHolder holder, CategoryItemViewModel model, int position,
        CompositeDisposable disposable)
    {
        var ivCategory = holder.FindCachedView<ImageView>(Resource.Id.ivCategory);
        holder.ItemView.ContentDescription = model.Title;
            
        Glide.With(RequireContext())
            .Clear(ivCategory);

        ivCategory.SetImageResource(Resource.Drawable.img_category_placeholder);
        ivCategory!.ClipToOutline = true;
        
        var typeImage = model.CategoryType.ToImageResource();
        if (typeImage != null)
        {
            ivCategory.SetImageResource(typeImage.Value);
            
            return;
        } 
        
        if (!string.IsNullOrWhiteSpace(model.Category.TopCategoryImageUrl))
        {
            ivCategory.FromUrlAnimated(model.Category.TopCategoryImageUrl);
        }
    }

    private void NavigateNextForResult(CategoryViewModel.Parameter parameter)
    {
        // Hiding instead of replacing keeps the catalog's view alive; Back pops the entry,
        // removing CategoryFragment and showing the catalog again.
        ParentFragmentManager
            .BeginTransaction()
            .Hide(this)
            .Add<CategoryFragment>(ParentFragment!, parameter.ToNavBundle(), null, Resource.Id.catalog_container)
            .AddToBackStack(null)
            .Commit();
    }

    private void OnNavigateToProductsNext(ProductsViewModel.Parameter parameter)
    {
        ParentFragmentManager
            .BeginTransaction()
            .Hide(this)
            .Add<ProductsFragment>(ParentFragment!, parameter.ToNavBundle(), null, Resource.Id.catalog_container)
            .AddToBackStack(null)
            .Commit();
    }
    
    private void OnOpenSearch(View obj)
    {
        // Nothing is hidden here: the search screen is added into catalog_container with this
        // catalog still shown, and Back removes it.
        ParentFragmentManager
            .BeginTransaction()
            .Add<SearchProductsResultFragment>(this, null, null, Resource.Id.catalog_container)
            .AddToBackStack(null)
            .Commit();
    }
}
