/*
 * Shows the user's favourite products as a two-column grid split into titled sections, with a
 * category strip above it and separate containers for loaded, empty, error and loading states.
 * OnCreate subscribes to the view model's commands once for the fragment's lifetime. OnViewCreated
 * builds the views, adapters and bindings each time the view is created and ties their disposal to
 * the view lifecycle. Section headers come from the view model's category titles: they are applied
 * when the view is built and again on every collection change once the sectioned adapter exists.
 */
using System;
using System.Reactive;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Common;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Google.Android.Material.BottomNavigation;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Android.Reviews;
using Lanmerio.Common;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Ecom.Products.ViewModels;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Core.Content;
using Lanmerio.Android.InfoPages;
using Lanmerio.Common.InfoPages;
using System.Reactive.Disposables;
using Android.Graphics;
using VisibilitySwitch;

namespace Lanmerio.Android.Profile.Favorites;

/// <summary>
/// Every item gets the same offset on all four sides, so two neighbouring cells end up twice Offset
/// apart.
/// </summary>
internal class SectionedGridDecoration : RecyclerView.ItemDecoration
{
    public int Offset { get; set; }

    public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
    {
        outRect.Top = outRect.Left = outRect.Right = outRect.Bottom = Offset;
    }
}

internal class FavoritesFragment : BaseFragment<FavoritesViewModel>
{
    /// <summary>
    /// Item offset in pixels, as RecyclerView item offsets are; with 10 on each side, adjacent
    /// cells sit 20 apart.
    /// </summary>
    private const int ITEM_MARGIN = 10;
    private BottomNavigationView _bottomNavigation;
    private RecyclerView _favoritesRecyclerView;
    private ObservableRecyclerAdapter<ProductItemViewModel, FavoritesProductItemViewHolder> _favoritesAdapter;
    /// <summary>
    /// Stays null until the first OnViewCreated; the collection-changed handler in OnCreate checks
    /// for that.
    /// </summary>
    private SectionedGridRecyclerViewAdapter _sectionedAdapter;

    protected override int LayoutId => Resource.Layout.fragment_favorites;

    public FavoritesFragment(Func<Fragment, FavoritesViewModel> newViewModel) : base(newViewModel)
    {

    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // These subscriptions are tied to the fragment, not the view lifecycle, so recreating the
        // view does not subscribe them twice.
        ViewModel.GoToCatalogCommand.SafeSubscribe(OpenCatalog, this);
        // Changes that arrive before the view exists are skipped here; OnViewCreated applies the
        // current titles itself.
        ViewModel.CategoryTitleItemViewModel.SafeSubscribeToCollectionChanged(_ =>
        {
            if (_sectionedAdapter != null)
            {
                UpdateTitles(ViewModel.CategoryTitleItemViewModel.ToList());
            }
        }, this);
        ViewModel.NavigateToProductDetailsCommand.SafeSubscribe(NavigateTo<ProductDetailsFragment, ProductDetailsViewModel.Parameter>, this);
        ViewModel.OpenReviewsCommand.SafeSubscribe(p => {
            NavigateTo<ProductReviewsFragment, ProductReviewsViewModel.Parameter>(p);
        }, this);
        ViewModel.OpenSortCommand.SafeSubscribe(OnOpenSort, this);
        ViewModel.GoBackCommand.SafeSubscribe(_ => ParentFragmentManager.PopBackStack(), this);

        ViewModel.ShowQtyDialogCommand.SafeSubscribe(ShowQtyInputDialog, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // The tab bar lives in the hosting activity's layout, not this fragment's view.
        _bottomNavigation = Activity?.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);

        var title = view.FindViewById<TextView>(Resource.Id.toolbar_title);
        var productsContainer = view.FindViewById<ViewGroup>(Resource.Id.products_container);
        var emptyContainer = view.FindViewById<ViewGroup>(Resource.Id.empty_container);
        var emptyTitle = emptyContainer.FindViewById<TextView>(Resource.Id.empty_title_text);
        var emptyMessage = emptyContainer.FindViewById<TextView>(Resource.Id.empty_message_text);
        var goToCatalogButton = emptyContainer.FindViewById<Button>(Resource.Id.empty_button);

        var loaderContainer = view.FindViewById<ViewGroup>(Resource.Id.loader_container);
        var loaderTitle = loaderContainer.FindViewById<TextView>(Resource.Id.title_textview);
        var loaderMessage = loaderContainer.FindViewById<TextView>(Resource.Id.loader_message);
        var loaderCancel = loaderContainer.FindViewById<Button>(Resource.Id.loader_cancel);
        var loaderIndicator = loaderContainer.RequireView<Button>(Resource.Id.loader_indicator);
        loaderIndicator.Visibility = ViewStates.Gone;

        var errorContainer = view.FindViewById<ViewGroup>(Resource.Id.error_container);

        _favoritesRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.products_view);
        var toolbarRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.toolbar_categories);
        var backButton = view.FindViewById(Resource.Id.back_button);
        var orderButton = view.FindViewById(Resource.Id.btn_products_order);
        var sideMargin = GetSideMargin();

        _favoritesRecyclerView.SetPaddingDp(sideMargin, 0, sideMargin, 16);
        // Tells RecyclerView that item changes do not alter its own size, so it can skip relayout
        // of itself.
        _favoritesRecyclerView.HasFixedSize = true;
        _favoritesRecyclerView.SetLayoutManager(new GridLayoutManager(Activity, 2));

        _favoritesAdapter = new ObservableRecyclerAdapter<ProductItemViewModel, FavoritesProductItemViewHolder>()
        {
            CellLayoutId = Resource.Layout.cell_catalog_product_grid,
            BindViewHolderDelegate = OnBindProduct,
            DataSource = ViewModel.FavoritesItemViewModels
        };
        // Tied to the view lifecycle, so this ends with the view rather than the fragment.
        _favoritesAdapter.DisposeViewHolders().AutoDisposeOnDestroy(ViewLifecycleOwner);

        _sectionedAdapter = new SectionedGridRecyclerViewAdapter(Activity, Resource.Layout.view_grid_section_view, Resource.Id.title_textview, _favoritesRecyclerView, _favoritesAdapter);
        // A single section at position 0 is set first, so the adapter has a section list even when
        // the view model has no titles yet; UpdateTitles calls SetSections again with real titles.
        _sectionedAdapter.SetSections(new GridSection[]
            {
                new GridSection { FirstPosition = 0, Title = "\u0417\u0430\u0433\u043e\u043b\u043e\u0432\u043e\u043a" },
            });

        // Titles that arrived before the view existed were skipped in OnCreate, so they are
        // applied here.
        if (ViewModel.CategoryTitleItemViewModel.Any())
        {
            UpdateTitles(ViewModel.CategoryTitleItemViewModel.ToList());
        }

        _favoritesRecyclerView.AddItemDecoration(new SectionedGridDecoration { Offset = ITEM_MARGIN });
        // The grid shows the sectioned adapter, which wraps _favoritesAdapter to add header rows.
        _favoritesRecyclerView.SetAdapter(_sectionedAdapter);

        var toolbarAdapter = new ObservableRecyclerAdapter<CategoryItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.cell_subcatalog,
            BindViewHolderDelegate = OnBindCategory,
            DataSource = ViewModel.CategoriesItemViewModels
        };
        toolbarRecyclerView.SetAdapter(toolbarAdapter);

        title.Text = ViewModel.Title;
        emptyTitle.Text = ViewModel.EmptyTitle;
        emptyMessage.Text = ViewModel.EmptyMessage;

        var visibilitySwitch = new VisibilitySwitch<FavoritesViewModel.VisualState>(FavoritesViewModel.VisualState.Loaded)
        {
            {FavoritesViewModel.VisualState.Loaded, productsContainer, orderButton, toolbarRecyclerView},
            {FavoritesViewModel.VisualState.Empty, emptyContainer},
            {FavoritesViewModel.VisualState.Error, errorContainer},
            {FavoritesViewModel.VisualState.Loading, loaderContainer}
        };

        // The first two expression bindings re-run when the values they read change: one switches
        // visible containers on ViewModel.State, the other keeps the strip's data source in sync;
        // the rest route clicks to the view model.
        new EBind.EBinding
        {
            { () => visibilitySwitch.SwitchState(ViewModel.State) },
            { () => toolbarAdapter.DataSource == ViewModel.CategoriesItemViewModels },
            { goToCatalogButton, nameof(goToCatalogButton.Click), ViewModel.OnGoToCatalogClick },
            { backButton, nameof(backButton.Click), ViewModel.OnBackClicked},
            { orderButton, nameof(orderButton.Click), ViewModel.OpenSort },
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    private void UpdateTitles(List<global::Lanmerio.Common.Profile.CategoryTitleItemViewModel> categoryTitleItemViewModels)
    {
        // One GridSection per title; for example, titles with TitlePosition 0 and 4 give sections
        // starting at positions 0 and 4.
        _sectionedAdapter.SetSections(categoryTitleItemViewModels.Select(categoryTitle => new GridSection
        {
            FirstPosition = categoryTitle.TitlePosition,
            Title = categoryTitle.Title
        }).ToArray());

    }

    private void OnBindProduct(FavoritesProductItemViewHolder vh, ProductItemViewModel vm, int position, CompositeDisposable disposable)
    {
        // Such a cell returns before binding, so it gets no data and no click handler.
        if (vm.Product == null)
        {
            return;
        }

        vh.BindData(ViewModel, vm, disposable, ViewModel.ShowQtyDialogCommand);

        // Wrapping the handler lets the cell's disposable remove it; otherwise a reused holder
        // would keep old handlers and navigate once per past binding.
        vh.ItemView.Click += new EBind.DisposableDelegate<EventHandler>((s, e) => { ViewModel.NavigateToProductDetails(vm); },
            h => vh.ItemView.Click -= h).AddTo(disposable);
    }

    private void OnBindCategory(CachingViewHolder vh, CategoryItemViewModel vm, int position, CompositeDisposable disposable)
    {
        var title = vh.FindCachedView<TextView>(Resource.Id.title_textview);
        var underline = vh.FindCachedView(Resource.Id.underline);

        title.Text = vm.Title;

        // Colour and underline follow vm.Selected, so selecting a category restyles bound cells
        // without rebinding them.
        new EBind.EBinding
        {
            { () => title.SetTextColor(new Color(ContextCompat.GetColor(RequireContext(), vm.Selected ? Resource.Color.black : Resource.Color.dark_gray))) },
            { () => underline.Visibility == vm.Selected.BoolToInvisibleVisibility() },
            { vh.ItemView, nameof(vh.ItemView.Click), () => { ViewModel.OnCategorySelected(vm); } }
        }.AddTo(disposable);
    }

    private void OpenCatalog(Unit a)
    {
        _bottomNavigation.SelectedItemId = Resource.Id.catalog_tabbar_item;
    }

    private void OnOpenSort(BrokerToken parameter)
    {
        // The dialog is built by the fragment manager's factory, gets the token as navigation
        // arguments and reports to this fragment as target with request code 0.
        var fragment = ParentFragmentManager.FragmentFactory.Instantiate<ProductsOrderDialogFragment>();

        fragment.Arguments = parameter.ToNavBundle();
        fragment.SetTargetFragment(this, 0);
        fragment.Show(ParentFragmentManager, null);
    }

    private int GetSideMargin()
    {
        // Half of the screen width in dp left after subtracting 324 and 20, clamped at zero.
        // Example: 412 dp gives (412 - 344) / 2 = 34; 300 dp gives -22, returned as 0.
        var margin = (Converter.PxToDp(Activity.GetScreenWidthInPixels()) - 324 - 20) / 2;
        return margin < 0 ? 0 : margin;
    }

    private void ShowQtyInputDialog(ProductItemViewModel vm)
    {
        ProductItemViewHolder.ShowQtyInputDialog(vm, LayoutInflater, Context);
    }
}
