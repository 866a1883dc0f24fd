/*
 * Drives a wait-list screen: it loads wait-listed products through WaitListProducts, builds a
 * category selector whose first entry stands for all categories, and groups product view models
 * under titled sections. Loads start from OnResumed, category taps, the filter dialog and
 * product-removal events. The reload paths call LoadProductsInWaitList and, when the narrowed
 * result comes back empty, reload with a wider query: first without the category, then without the
 * active-only filter. Results land in three collections kept in step: the groups, a flat product
 * list and section titles holding the flat index where each group starts. State is recomputed
 * after each load from the error flag and the emptiness of those collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Managers.Dialogs;
using static Lanmerio.Common.Profile.WaitList.Api.WaitListDtos;
using EBind;

namespace Lanmerio.Common.Profile.WaitList;

public class WaitListViewModel : ScreenViewModel, IYandexMetricaScreenViewModel
{
    /// <summary>
    /// Title of the first selector entry; OnCategorySelected compares titles against it to choose
    /// between showing every category's group or a single one.
    /// </summary>
    private const string ALL_CATEGORIES = "Все";

    private readonly WaitListProducts WaitListProducts;
    private readonly Func<Product, ICollection<IDisposable>, ProductItemViewModel> viewModelFactory;
    private readonly IWaitListDialogService waitListDialogService;
    /// <summary>
    /// Queue through which OpenFilter runs the filter dialog and the reload that follows it.
    /// </summary>
    private readonly TaskQueue UpdateDataQueue = new();
    /// <summary>
    /// True until the first OnResumed finishes its default load; later resumes reuse the current
    /// filter and category instead.
    /// </summary>
    private bool firstStart = true;
    /// <summary>
    /// Selector entry matched by title; its Code feeds reloads after resume or product removal, and
    /// null means nothing was chosen yet.
    /// </summary>
    private WaitListCategoryItemViewModel? SelectedCategory;
    /// <summary>
    /// Set while paused so UpdateWaitListData returns without loading, including when a
    /// product-removal event arrives in the background.
    /// </summary>
    private bool onPause;

    private VisualState state = VisualState.InProgress;
    private bool filterIsActive;

    public enum VisualState
    {
        Default,
        InProgress,
        Error,
        Empty,
        Connection,
        /// <summary>
        /// Content shares Default's value, so the two compare equal; the load methods assign
        /// Default when there is something to show.
        /// </summary>
        Content = Default
    }

    public readonly ObservableRangeCollection<WaitListCategoryItemViewModel> CategoriesItemViewModels = new();
    public readonly ObservableRangeCollection<GroupedProductsItemViewModel> GroupedProductsItemViewModels = new();
    /// <summary>
    /// Section headers; each records the index in ProductItemViewModels where its group's products
    /// begin.
    /// </summary>
    public readonly ObservableRangeCollection<CategoryTitleItemViewModel> CategoryTitleItemViewModel = new();
    /// <summary>
    /// Flat concatenation of every group's products in group order, rebuilt by UpdateProducts; as a
    /// plain List it raises no change notifications.
    /// </summary>
    public readonly List<ProductItemViewModel> ProductItemViewModels = new();

    public readonly UICommand GoToCatalogCommand = new();
    /// <summary>
    /// Maps a tapped product item to navigation parameters built from the product's code.
    /// </summary>
    public readonly UICommand<ProductDetailsViewModel.Parameter, ProductItemViewModel> NavigateToProductDetailsCommand = new(item => new ProductDetailsViewModel.Parameter(item.Product.Code));
    public readonly UICommand GoBackCommand = new();
    public readonly UICommand RefreshProductsCommand = new();
    public UICommand<ProductItemViewModel> ShowQtyDialogCommand { get; } = new();
    public UICommand<ProductReviewsViewModel.Parameter> OpenReviewsCommand { get; } = new();

    public WaitListViewModel(
        WaitListProducts waitListProducts,
        Func<Product, ICollection<IDisposable>, ProductItemViewModel> viewModelFactory,
        IWaitListDialogService waitListDialogService)
    {
        WaitListProducts = waitListProducts;
        this.viewModelFactory = viewModelFactory;
        this.waitListDialogService = waitListDialogService;

        // Each handler is paired with the method that unsubscribes it and added to
        // CloseDisposable, tying the subscription's removal to that container's disposal.
        WaitListProducts.OnFilterButtonActiveChanged += new DisposableDelegate<EventHandler<bool>>(OnWaitListFilterButtonActiveChanged, RemoveFilterButtonActiveChangedHandler).AddTo(CloseDisposable);
        WaitListProducts.OnProductRemoved += new DisposableDelegate<Action>(OnWaitListProductRemoved, RemoveProductRemovedHandler).AddTo(CloseDisposable);
    }

    public VisualState State
    {
        get => state;
        set
        {
            // The equality guard skips PropertyChanged when a load assigns the state that is
            // already set.
            if (state == value)
                return;
            state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    public string Title => "Лист ожидания";
    public string EmptyTitle => "В листе ожидания пока нет\nотложенных товаров";
    public string EmptyMessage => "Подписывайтесь на уведомления, и мы\nсообщим, когда товар появится в наличии по\nвашему адресу.";
    public string GoToCatalogButtonText => "Перейти в каталог";
    
    public bool FilterIsActive 
    {
        get => filterIsActive;
        set
        {
            if (filterIsActive == value)
                return;
            filterIsActive = value;
            RaisePropertyChanged(nameof(FilterIsActive));
        } 
    }
    

    public string ErrorTitle => "Упс! Что-то пошло не так :(";

    public string ErrorMessage =>
        "К сожалению, у нас что-то сломалось и\u00A0сейчас\nданный раздел недоступен. Пока мы\nисправляем ошибки, вы можете сходить\nза\u00A0покупками";

    string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => "WaitList";
    string IYandexMetricaScreenViewModel.ScreenName => "WaitList";
    
    public override async Task OnResumed()
    {
        // Cleared before the base call and any load; otherwise UpdateWaitListData would return at
        // once.
        onPause = false;
        await base.OnResumed();
        // The first resume loads with defaults: no category and the active-only filter off.
        if (firstStart)
        {
            await UpdateWaitListData();
            firstStart = false;
        }
        else
        {
            // Later resumes keep the filter held by WaitListProducts and the last selected
            // category code, then fire RefreshProductsCommand after the reload.
            await UpdateWaitListData(WaitListProducts.OnlyActive, SelectedCategory?.Code);
            await RefreshProductsCommand.TriggerAsync();
        }
    }

    public override Task OnPaused()
    {
        // The filter button highlight is reset on leaving; only OnFilterButtonActiveChanged sets
        // it again.
        FilterIsActive = false;
        onPause = true;
        return base.OnPaused();
    }

    /// <summary>
    /// Marks the tapped category selected and loads its products in the background. With onlySelect
    /// true nothing is reloaded and categories stays an empty list; the class passes true when it
    /// has already loaded data itself.
    /// </summary>
    public void OnCategorySelected(WaitListCategoryItemViewModel selectedCategoryItemViewModel, bool onlySelect = false)
    {
        State = VisualState.InProgress;
        foreach (var category in CategoriesItemViewModels)
            category.Selected = false;
            
        // Matching is by Title, not reference, so a view model from an earlier selector build
        // still finds its replacement. With no match, State stays InProgress and nothing loads.
        SelectedCategory = CategoriesItemViewModels.FirstOrDefault(categoryItemViewModel => categoryItemViewModel.Title == selectedCategoryItemViewModel.Title);

        if (SelectedCategory == null)
            return;

        SelectedCategory.Selected = true;

        // Captures onlySelect and may reassign selectedCategoryItemViewModel, which decides the
        // grouping at the end.
        async Task LoadDataAsync(string? selectedCategoryName)
        {
            var categories = new List<WaitListCategory>();
            if (!onlySelect)
            {
                var onlyActive = WaitListProducts.OnlyActive;
                await WaitListProducts.LoadProductsInWaitList(selectedCategoryName, onlyActive);
                categories = WaitListProducts.GetCategoriesWithProducts();
                // Fallback example: category X with active-only on returns nothing, so every
                // category is loaded with active-only. If that is empty too, everything is loaded
                // without the filter. Then the first selector entry is selected without a further
                // reload.
                if (selectedCategoryName != null && !categories.Any())
                {
                    await WaitListProducts.LoadProductsInWaitList(null, onlyActive);
                    categories = WaitListProducts.GetCategoriesWithProducts();
                    if (onlyActive && !categories.Any())
                    {
                        await WaitListProducts.LoadProductsInWaitList(onlyActive: false);
                        categories = WaitListProducts.GetCategoriesWithProducts();
                    }
                    // First() throws on an empty selector; when CreateCategoriesForSelector has
                    // built it, index 0 is the all-categories entry.
                    selectedCategoryItemViewModel = CategoriesItemViewModels.First();
                    // The nested call marks the entry and starts its own fire-and-forget work.
                    // This call then continues with the reassigned entry, so the all-categories
                    // grouping below applies.
                    OnCategorySelected(selectedCategoryItemViewModel, true);
                }
                else if (selectedCategoryName == null
                         && onlyActive
                         && !categories.Any())
                {
                    // With no category chosen and active-only on, an empty result falls back to
                    // every product regardless of availability.
                    await WaitListProducts.LoadProductsInWaitList(onlyActive: false);
                    categories = WaitListProducts.GetCategoriesWithProducts();
                }
            }

            if (selectedCategoryItemViewModel.Title == ALL_CATEGORIES)
            {
                CreateGroupedByCategoryProducts(categories);
            }
            else
            {
                CreateGroupedBySelectedCategoryProducts(selectedCategoryItemViewModel);
            }

            // Error takes precedence over Empty; Empty means no groups were built.
            State = WaitListProducts.IsError
                ? VisualState.Error
                : GroupedProductsItemViewModels.Count == 0
                    ? VisualState.Empty
                    : VisualState.Default;
        }

        // The method returns before loading completes; SafeFireAndForget from
        // AsyncAwaitBestPractices handles exceptions instead of rethrowing them to the caller.
        LoadDataAsync(selectedCategoryItemViewModel.Code).SafeFireAndForget();
    }

    public void OnBackClicked()
    {
        GoBackCommand.Trigger();
    }

    public void OpenFilter()
    {
        // The dialog returns the chosen active-only flag; an unchanged value skips the reload, and
        // the currently selected entry's Code carries the category through it.
        UpdateDataQueue.Enqueue(async () =>
        {
            var onlyActive = await waitListDialogService.ShowWaitListFilterDialogAsync();
            if (onlyActive == WaitListProducts.OnlyActive)
                return;
            var selectedCategoryName = CategoriesItemViewModels.FirstOrDefault(x => x.Selected);
            await UpdateWaitListData(onlyActive, selectedCategoryName?.Code);
        }).SafeFireAndForget();
    }

    public void NavigateToProductDetails(ProductItemViewModel productItemViewModel)
    {
        NavigateToProductDetailsCommand.Trigger(productItemViewModel);
    }

    public void OnGoToCatalogClick()
    {
        GoToCatalogCommand.Trigger();
    }

    /// <summary>
    /// Same widening fallback as OnCategorySelected, but it also rebuilds the selector and always
    /// groups products under every returned category.
    /// </summary>
    private async Task UpdateWaitListData(bool onlyActive = false, string? selectedCategoryName = null)
    {
        if (onPause)
            return;

        State = VisualState.InProgress;
        await WaitListProducts.LoadProductsInWaitList(selectedCategoryName, onlyActive);
        var categories = WaitListProducts.GetCategoriesWithProducts();

        if (selectedCategoryName != null && !categories.Any())
        {
            await WaitListProducts.LoadProductsInWaitList(null, onlyActive);
            categories = WaitListProducts.GetCategoriesWithProducts();

            if (onlyActive && !categories.Any())
            {
                await WaitListProducts.LoadProductsInWaitList(onlyActive: false);
                categories = WaitListProducts.GetCategoriesWithProducts();
            }

            // Runs before CreateCategoriesForSelector, so it acts on the selector from the
            // previous load. With onlySelect true its body has no awaits and finishes
            // synchronously, and the grouping below then replaces whatever groups it built.
            OnCategorySelected(CategoriesItemViewModels.First(), true);
        }
        else if (selectedCategoryName == null
                 && onlyActive 
                 && !categories.Any())
        {
            await WaitListProducts.LoadProductsInWaitList(onlyActive: false);
            categories = WaitListProducts.GetCategoriesWithProducts();
        }
        
        CreateCategoriesForSelector();
        CreateGroupedByCategoryProducts(categories);

        // Empty is judged by the selector count, which CreateCategoriesForSelector clears when
        // WaitListProducts reports no categories.
        State = WaitListProducts.IsError
            ? VisualState.Error
            : CategoriesItemViewModels.Count == 0
                ? VisualState.Empty
                : VisualState.Default;
    }

    /// <summary>
    /// Rebuilds the selector only when its contents differ from the new list, keeping the
    /// all-categories entry at index 0.
    /// </summary>
    private void CreateCategoriesForSelector()
    {
        var categories = WaitListProducts.GetWaitListCategoriesItems();

        bool DifferentCategories(ObservableCollection<WaitListCategoryItemViewModel> oldCategories,
            List<WaitListCategoryItemViewModel> newCategories)
        {
            // Subtracting one discounts the all-categories entry. Example: the selector holds All
            // plus 3 and 4 categories arrive, so 3 != 4 and it rebuilds. Otherwise any unknown
            // title or changed counter triggers a rebuild; an empty selector rebuilds whenever
            // categories exist, because no saved entry is found.
            var count = CategoriesItemViewModels.Count - 1;
            if (CategoriesItemViewModels.Any() && count != categories.Count)
                return true;

            foreach (var category in newCategories)
            {
                var savedCategory = oldCategories.FirstOrDefault(x => x.Title == category.Title);
                if (savedCategory != null && savedCategory.Counter == category.Counter)
                    continue;
                return true;
            }

            return false;
        }

        if (categories.Count > 0 && DifferentCategories(CategoriesItemViewModels, categories))
        {
            var allProductsCategory = new WaitListCategoryItemViewModel(new WaitListCategoryPreview() { Name = ALL_CATEGORIES });
            CategoriesItemViewModels.Clear();
            CategoriesItemViewModels.Add(allProductsCategory);
            CategoriesItemViewModels.AddRange(categories);

            if (SelectedCategory == null)
            {
                allProductsCategory.Selected = true;
            }
            else
            {
                // Re-selects the previous category by title without reloading, so the choice
                // survives the rebuild.
                OnCategorySelected(SelectedCategory, true);
            }
        }
        else if (categories.Count == 0)
        {
            CategoriesItemViewModels.Clear();
        }
    }

    /// <summary>
    /// Each category becomes one group titled with its name and ProductsCounter. Products are
    /// mapped through Mapper.Map, then built by the factory with CloseDisposable.
    /// </summary>
    private void CreateGroupedByCategoryProducts(List<WaitListCategory> categories)
    {
        GroupedProductsItemViewModels.Clear();
        foreach (var categoryDto in categories)
        {
            var productItemViewModels = new
                ObservableRangeCollection<ProductItemViewModel>(
                    categoryDto.Products.Select(x => viewModelFactory(Mapper.Map(x), CloseDisposable)));
             
            // A one-element collection is built so the group can be appended with AddRange.
            var newGroup = new ObservableRangeCollection<GroupedProductsItemViewModel>
            {
                new($"{categoryDto.Name} ({categoryDto.ProductsCounter})",
                    productItemViewModels)
            };

            GroupedProductsItemViewModels.AddRange(newGroup);
        }

        // Both helpers read the groups just built, so they must run after the loop.
        UpdateProducts();
        UpdateTitles();
    }

    /// <summary>
    /// Builds a single group from WaitListProducts.GetProductsByCategory for the entry's Code. The
    /// header shows the entry's Counter, not the number of items returned.
    /// </summary>
    private void CreateGroupedBySelectedCategoryProducts(WaitListCategoryItemViewModel selectedCategoryName)
    {
        GroupedProductsItemViewModels.Clear();

        var productItemViewModels = new
            ObservableRangeCollection<ProductItemViewModel>(WaitListProducts.GetProductsByCategory(selectedCategoryName.Code)
                .Select(x => viewModelFactory(x, CloseDisposable))
            );

        var newGroup = new ObservableRangeCollection<GroupedProductsItemViewModel>
        {
            new($"{selectedCategoryName.Title} ({selectedCategoryName.Counter})",
                productItemViewModels)
        };


        GroupedProductsItemViewModels.AddRange(newGroup);
        UpdateProducts();
        UpdateTitles();
    }

    /// <summary>
    /// Each title's index is the running product total before its group. Example: groups of 3 and 5
    /// products give titles at 0 and 3.
    /// </summary>
    private void UpdateTitles()
    {
        var titles = new List<CategoryTitleItemViewModel>();
        var titleCount = 0;
        foreach (var groupedProducts in GroupedProductsItemViewModels)
        {
            titles.Add(new CategoryTitleItemViewModel(groupedProducts.Title, titleCount));
            titleCount += groupedProducts.Products.Count;
        }

        CategoryTitleItemViewModel.Clear();
        CategoryTitleItemViewModel.AddRange(titles);
    }

    /// <summary>
    /// Concatenates the products of every group in display order, giving the list the title indices
    /// point into.
    /// </summary>
    private void UpdateProducts()
    {
        var products = new List<ProductItemViewModel>();
        var count = 0;
        foreach (var categoryDto in GroupedProductsItemViewModels)
        {
            count += categoryDto.Products.Count;
            products.AddRange(categoryDto.Products);
        }

        ProductItemViewModels.Clear();
        ProductItemViewModels.AddRange(products);
    }
    
    private void OnWaitListFilterButtonActiveChanged(object? o, bool e) => FilterIsActive = e;

    private void RemoveFilterButtonActiveChangedHandler(EventHandler<bool> eh) => WaitListProducts.OnFilterButtonActiveChanged -= eh;

    /// <summary>
    /// A removed product triggers a reload with the current filter and category; while paused,
    /// UpdateWaitListData ignores it.
    /// </summary>
    private void OnWaitListProductRemoved() => UpdateWaitListData(WaitListProducts.OnlyActive, SelectedCategory?.Code).SafeFireAndForget();

    private void RemoveProductRemovedHandler(Action eh) => WaitListProducts.OnProductRemoved -= eh;

    private async Task OnOpenFilterDialogAndUpdateProductsOnPage()
    {
        var onlyActive = await waitListDialogService.ShowWaitListFilterDialogAsync();
        if (onlyActive == WaitListProducts.OnlyActive)
            return;
        var selectedCategoryName = CategoriesItemViewModels.FirstOrDefault(x => x.Selected);
        await UpdateWaitListData(onlyActive, selectedCategoryName?.Code);
    }
}
