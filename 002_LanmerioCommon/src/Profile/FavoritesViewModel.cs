/*
 * Runs a favorites screen. It loads favorite products from the API when the screen resumes, or
 * from memory when the favorites store raises its hearts-update event. It builds a category
 * selector from each product's first category name and groups the products into one titled section
 * per category. Every rebuild of the groups also refreshes a flat product list and a title list
 * that indexes into it. A sort choice goes out through the data broker and is awaited, and the
 * resulting reload is queued on the same TaskQueue as event-driven reloads.
 */
#nullable enable
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using EBind;
using Lanmerio.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

namespace Lanmerio.Common.Profile;

public class FavoritesViewModel : ScreenViewModel, IYandexMetricaScreenViewModel
{
	/// <summary>
	/// Loaded and Loading share the values of Default and InProgress, so they compare equal to
	/// them.
	/// </summary>
	public enum VisualState
	{
		Default,
		InProgress,
		Error,
		Empty,
		Loaded = Default,
		Loading = InProgress
	}

	private const string ALL_CATEGORIES = "Все";

	private readonly Favorites _favorites;

	private readonly IDataBroker _dataBroker;

	/// <summary>
	/// Holds a selector entry found by title in OnCategorySelected and is reapplied after each
	/// reload; it stays null until a category is first picked or when no entry matches.
	/// </summary>
	private CategoryItemViewModel _selectedCategory;

	/// <summary>
	/// Starts as InProgress, so the screen shows loading until the first reload sets Empty or
	/// Default.
	/// </summary>
	private VisualState state = VisualState.InProgress;

	public readonly ObservableRangeCollection<GroupedProductsItemViewModel> GroupedFavoritesItemViewModels = new ObservableRangeCollection<GroupedProductsItemViewModel>();

	/// <summary>
	/// Builds the details parameter from the tapped product's code alone, with null as the second
	/// argument.
	/// </summary>
	public readonly UICommand<ProductDetailsViewModel.Parameter, ProductItemViewModel> NavigateToProductDetailsCommand = new UICommand<ProductDetailsViewModel.Parameter, ProductItemViewModel>((Func<ProductItemViewModel, ProductDetailsViewModel.Parameter>)((ProductItemViewModel item) => new ProductDetailsViewModel.Parameter(item.Product.Code, null)));

	public readonly UICommand GoToCatalogCommand = new UICommand();

	public readonly UICommand GoBackCommand = new UICommand();

	private readonly TaskQueue _updateDataQueue = new TaskQueue();

	/// <summary>
	/// Every product view model is created with CloseDisposable, so its disposables end when the
	/// screen closes.
	/// </summary>
	private readonly Func<Product, ICollection<IDisposable>, ProductItemViewModel> _viewModelFactory;

	/// <summary>
	/// An empty value means no sort has been chosen, and OpenSort then preselects the first sort
	/// name; OnPaused clears it.
	/// </summary>
	private string _selectedSortName = string.Empty;

	public ObservableRangeCollection<CategoryItemViewModel> CategoriesItemViewModels { get; } = new ObservableRangeCollection<CategoryItemViewModel>();


	/// <summary>
	/// Each entry pairs a group title with the index, in FavoritesItemViewModels, of that group's
	/// first product.
	/// </summary>
	public ObservableRangeCollection<CategoryTitleItemViewModel> CategoryTitleItemViewModel { get; } = new ObservableRangeCollection<CategoryTitleItemViewModel>();


	public List<ProductItemViewModel> FavoritesItemViewModels { get; } = new List<ProductItemViewModel>();


	public UICommand<ProductReviewsViewModel.Parameter> OpenReviewsCommand { get; } = new UICommand<ProductReviewsViewModel.Parameter>();


	public UICommand<ProductItemViewModel> ShowQtyDialogCommand { get; } = new UICommand<ProductItemViewModel>();


	public UICommand<BrokerToken, ProductsOrderViewModel.Parameter> OpenSortCommand { get; }

	public VisualState State
	{
		get
		{
			return state;
		}
		set
		{
			if (state != value)
			{
				state = value;
				RaisePropertyChanged("State");
			}
		}
	}

	public string Title => "Избранное";

	public string EmptyTitle => "В Избранном пока ничего нет";

	public string EmptyMessage => "Добавляйте товары в Избранное, и они появятся в этом разделе";

	public string GoToCatalogButtonText => "Перейти в каталог";

	string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => "Favourite";

	string IYandexMetricaScreenViewModel.ScreenName => "Favourite";

	public FavoritesViewModel(Favorites favorites, IDataBroker dataBroker, Func<Product, ICollection<IDisposable>, ProductItemViewModel> viewModelFactory)
	{
		_favorites = favorites;
		_dataBroker = dataBroker;
		_viewModelFactory = viewModelFactory;
		// Detached when the screen is closed, so a closed screen no longer rebuilds its lists.
		_favorites.UpdateAllHeartsStates += new DisposableDelegate<Action>(delegate
		{
			// The reload reads memory with an empty sort name, so no API call is made, and it is
			// queued behind any pending update.
			Task task = _updateDataQueue.Enqueue(() => UpdateFavoritesData("", dataFromMemory: true));
			Action<Exception> onException = null;
			bool configureAwait = false;
			SafeFireAndForgetExtensions.SafeFireAndForget(task, ref onException, ref configureAwait);
		}, h => _favorites.UpdateAllHeartsStates -= h).AddTo(CloseDisposable);
		// The broker push returns the token that is the command's output, and OpenSort then awaits
		// the pushed parameter's result.
		OpenSortCommand = new UICommand<BrokerToken, ProductsOrderViewModel.Parameter>((Func<ProductsOrderViewModel.Parameter, BrokerToken>)((ProductsOrderViewModel.Parameter p) => _dataBroker.Push(p)));
	}

	public override async Task OnResumed()
	{
		await base.OnResumed();
		// The API reload uses the default empty sort name, which matches OnPaused having cleared
		// any chosen sort.
		await UpdateFavoritesData();
	}

	public override async Task OnPaused()
	{
		await base.OnPaused();
		// Resetting here makes the next OpenSort preselect the first sort name again.
		_selectedSortName = string.Empty;
	}

	/// <summary>
	/// Matches by title rather than by reference, because reloads replace every selector entry and
	/// callers may pass an old or newly made entry. When no title matches, every entry is left
	/// unselected, _selectedCategory becomes null and the groups are not rebuilt.
	/// </summary>
	public void OnCategorySelected(CategoryItemViewModel selectedCategoryItemViewModel)
	{
		foreach (CategoryItemViewModel item in (Collection<CategoryItemViewModel>)(object)CategoriesItemViewModels)
		{
			item.Selected = false;
		}
		_selectedCategory = CategoriesItemViewModels.FirstOrDefault((CategoryItemViewModel categoryItemViewModel) => categoryItemViewModel.Title == selectedCategoryItemViewModel.Title);
		if (_selectedCategory == null)
		{
			return;
		}
		_selectedCategory.Selected = true;
		// Groups are rebuilt from the in-memory favorites, not from the last API result.
		List<Product> favoritesProductsFromMemory = _favorites.GetFavoritesFromMemory();
		// The all-categories title rebuilds one group per category, and any other title builds a
		// single group.
		if (selectedCategoryItemViewModel.Title == "Все")
		{
			CreateGroupedByCategoryProducts(favoritesProductsFromMemory);
			return;
		}
		CreateGroupedBySelectedCategoryProducts(favoritesProductsFromMemory, selectedCategoryItemViewModel.Title);
	}

	public void OnBackClicked()
	{
		GoBackCommand.Trigger();
	}

	public async Task OpenSort()
	{
		List<string> sortNames = await _favorites.GetSortNames();
		List<ProductSortType> productSortTypes = sortNames.Select((string x) => new ProductSortType
		{
			Name = x
		}).ToList();
		// Falls back to the first sort name, or to an empty name when the list of sort names is
		// empty.
		string selectedSort = (string.IsNullOrWhiteSpace(_selectedSortName) ? (sortNames.FirstOrDefault() ?? string.Empty) : _selectedSortName);
		ProductsOrderViewModel.Parameter parameter = new ProductsOrderViewModel.Parameter(new ProductSortType
		{
			Name = selectedSort
		}, new List<ProductSortType>(productSortTypes));
		OpenSortCommand.Trigger(parameter);
		// A failed result leaves the sort name and the shown data unchanged.
		Result<ProductSortType> result = await parameter.WaitForResultAsync();
		if (!result.IsFailure)
		{
			// A null value clears the sort name, so the next OpenSort preselects the first sort
			// name.
			_selectedSortName = result.Value?.Name ?? string.Empty;
			// The selection is captured before the reload because the reload rebuilds the selector
			// with the all-categories entry selected; the new all-categories entry stands in when
			// nothing is selected.
			CategoryItemViewModel selectedCategory = CategoriesItemViewModels.FirstOrDefault((CategoryItemViewModel x) => x.Selected) ?? new CategoryItemViewModel("Все");
			// The reload and the reapplied category run in order inside one queued job.
			Task task = _updateDataQueue.Enqueue(async delegate
			{
				await UpdateFavoritesData(_selectedSortName);
				OnCategorySelected(selectedCategory);
			});
			Action<Exception> o = null;
			SafeFireAndForgetExtensions.SafeFireAndForget(task, ref o, false);
		}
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
	/// The selector is built before the groups because grouping walks its entries. Reapplying
	/// _selectedCategory then narrows the groups again, matching by title against the new entries.
	/// </summary>
	private async Task UpdateFavoritesData(string selectedSortName = "", bool dataFromMemory = false)
	{
		State = VisualState.InProgress;
		List<Product> favoritesProducts;
		if (dataFromMemory)
		{
			favoritesProducts = _favorites.GetFavoritesFromMemory();
		}
		else
		{
			favoritesProducts = await _favorites.GetFavoritesFromApi(selectedSortName);
		}
		CreateCategoriesForSelector(favoritesProducts);
		CreateGroupedByCategoryProducts(favoritesProducts);
		if (_selectedCategory != null)
		{
			OnCategorySelected(_selectedCategory);
		}
		// Empty also results when favorites exist but none has a category name, because then no
		// group is built.
		State = ((((Collection<GroupedProductsItemViewModel>)(object)GroupedFavoritesItemViewModels).Count == 0) ? VisualState.Empty : VisualState.Default);
	}

	private void CreateCategoriesForSelector(List<Product> favorites)
	{
		// Only the first category of each product counts, and blank names are dropped. For
		// example, products in A, B, A and none give the selector entries all-categories, A and B.
		List<string> source = (from product in favorites
			select product.CategoryCodes?.FirstOrDefault()?.Name ?? string.Empty into categoryName
			where !string.IsNullOrWhiteSpace(categoryName)
			select categoryName).Distinct().ToList();
		// When no product has a category name, the selector is emptied, so no group is built and
		// the empty state shows.
		if (source.Count > 0)
		{
			CategoryItemViewModel categoryItemViewModel = new CategoryItemViewModel("Все");
			categoryItemViewModel.Selected = true;
			((Collection<CategoryItemViewModel>)(object)CategoriesItemViewModels).Clear();
			((Collection<CategoryItemViewModel>)(object)CategoriesItemViewModels).Add(categoryItemViewModel);
			CategoriesItemViewModels.AddRange(source.Select((string x) => new CategoryItemViewModel(x)));
		}
		else
		{
			((Collection<CategoryItemViewModel>)(object)CategoriesItemViewModels).Clear();
		}
	}

	/// <summary>
	/// Builds one group per selector entry other than all-categories, in selector order. A product
	/// whose first category name is missing lands in no group.
	/// </summary>
	private void CreateGroupedByCategoryProducts(List<Product> favorites)
	{
		((Collection<GroupedProductsItemViewModel>)(object)GroupedFavoritesItemViewModels).Clear();
		foreach (CategoryItemViewModel categoriesItemViewModel in (Collection<CategoryItemViewModel>)(object)CategoriesItemViewModels)
		{
			if (!(categoriesItemViewModel.Title == "Все"))
			{
				List<Product> favoriteProducts = (from product in favorites
					where product.CategoryCodes?.FirstOrDefault()?.Name == categoriesItemViewModel.Title
					select product).ToList();
				// Each rebuild creates new product view models through the factory and registers
				// them with CloseDisposable.
				ObservableRangeCollection<ProductItemViewModel> products = new ObservableRangeCollection<ProductItemViewModel>(from x in favoriteProducts
					select _viewModelFactory(x, base.CloseDisposable));
				ObservableRangeCollection<GroupedProductsItemViewModel> observableRangeCollection = new ObservableRangeCollection<GroupedProductsItemViewModel>();
				((Collection<GroupedProductsItemViewModel>)(object)observableRangeCollection).Add(new GroupedProductsItemViewModel(categoriesItemViewModel.Title + " (" + favoriteProducts.Count + ")", products));
				ObservableRangeCollection<GroupedProductsItemViewModel> collection = observableRangeCollection;
				((ObservableRangeCollection<GroupedProductsItemViewModel>)GroupedFavoritesItemViewModels).AddRange(collection);
			}
		}
		// The flat list and the titles are refreshed after the groups, so both reflect the groups
		// just built.
		UpdateFavorites();
		UpdateTitles();
	}

	/// <summary>
	/// Always yields exactly one group, even one with zero products such as "Shoes (0)", so State
	/// then stays Default.
	/// </summary>
	private void CreateGroupedBySelectedCategoryProducts(List<Product> favorites, string selectedCategoryName)
	{
		((Collection<GroupedProductsItemViewModel>)(object)GroupedFavoritesItemViewModels).Clear();
		List<Product> favoriteProducts = (from product in favorites
			where product.CategoryCodes?.FirstOrDefault()?.Name == selectedCategoryName
			select product).ToList();
		ObservableRangeCollection<ProductItemViewModel> products = new ObservableRangeCollection<ProductItemViewModel>(from x in favoriteProducts
			select _viewModelFactory(x, base.CloseDisposable));
		ObservableRangeCollection<GroupedProductsItemViewModel> observableRangeCollection = new ObservableRangeCollection<GroupedProductsItemViewModel>();
		((Collection<GroupedProductsItemViewModel>)(object)observableRangeCollection).Add(new GroupedProductsItemViewModel(selectedCategoryName + " (" + favoriteProducts.Count + ")", products));
		ObservableRangeCollection<GroupedProductsItemViewModel> collection = observableRangeCollection;
		((ObservableRangeCollection<GroupedProductsItemViewModel>)GroupedFavoritesItemViewModels).AddRange(collection);
		UpdateFavorites();
		UpdateTitles();
	}

	/// <summary>
	/// Offsets accumulate group sizes in group order. Groups of 3 and 2 products get titles at 0
	/// and 3, which are the positions of their first items in FavoritesItemViewModels.
	/// </summary>
	private void UpdateTitles()
	{
		List<CategoryTitleItemViewModel> list = new List<CategoryTitleItemViewModel>();
		int num = 0;
		using IEnumerator<GroupedProductsItemViewModel> enumerator = ((Collection<GroupedProductsItemViewModel>)(object)GroupedFavoritesItemViewModels).GetEnumerator();
		while (enumerator.MoveNext())
		{
			GroupedProductsItemViewModel current = enumerator.Current;
			list.Add(new CategoryTitleItemViewModel(current.Title, num));
			num += ((Collection<ProductItemViewModel>)(object)current.Products).Count;
		}
		((Collection<CategoryTitleItemViewModel>)(object)CategoryTitleItemViewModel).Clear();
		CategoryTitleItemViewModel.AddRange(list);
	}

	/// <summary>
	/// Flattens the groups in the same order UpdateTitles walks them, so the title offsets stay
	/// aligned with this list.
	/// </summary>
	private void UpdateFavorites()
	{
		List<ProductItemViewModel> list = new List<ProductItemViewModel>();
		int num = 0;
		using (IEnumerator<GroupedProductsItemViewModel> enumerator = ((Collection<GroupedProductsItemViewModel>)(object)GroupedFavoritesItemViewModels).GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GroupedProductsItemViewModel current = enumerator.Current;
				num += ((Collection<ProductItemViewModel>)(object)current.Products).Count;
				list.AddRange(current.Products);
			}
		}
		// This is a plain List, so clearing and refilling it raises no change notification.
		FavoritesItemViewModels.Clear();
		FavoritesItemViewModels.AddRange(list);
	}
}
