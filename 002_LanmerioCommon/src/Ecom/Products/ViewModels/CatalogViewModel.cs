/*
 * Drives the top-level catalog screen. It loads the top categories from ICategoryManager, reloads
 * them whenever the active store changes, and turns category taps into navigation parameters.
 * Start must run first: it sets the loading state and creates the store subscription whose
 * StartWith value triggers the first load. Screen State is shared by the load path and the
 * embedded receive-method element, which sets Error or Default whenever its global state changes.
 * Load failures fill ErrorTitle and ErrorMessage, Retry runs the same load again, and navigation
 * leaves through two debounced streams, one for subcategory screens and one for product lists.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Home;
using Lanmerio.Common.Logs;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Ecom.Products.ViewModels
{
    public class CatalogViewModel : ScreenViewModel
    {
        private readonly ICategoryManager _categoryManager;
        private readonly DefaultErrorTranslator _errorTranslator;
        private readonly ILogService _logService;
        private readonly IEcomContext _ecomContext;
        private readonly IUserContext _userContext;


        /// <summary>
        /// Navigation requests are pushed into these subjects and reach the view only through the
        /// debounced observables below.
        /// </summary>
        private readonly Subject<CategoryViewModel.Parameter> _navigateNext = new();
        private readonly Subject<ProductsViewModel.Parameter> _navigateToProducts = new();
        /// <summary>
        /// Starts as an empty list so bindings see a non-null collection before the first load
        /// finishes.
        /// </summary>
        private IList<CategoryItemViewModel> _topCategories = new List<CategoryItemViewModel>();

        /// <summary>
        /// Triggered with the parameter from the receive-method element's address selection
        /// command, so the view can open the address check screen.
        /// </summary>
        public UICommand<AddressViewModel.Parameter> OpenAddressCheckCommand { get; } = new();

        public CatalogViewModel(
            DefaultErrorTranslator errorTranslator,
            ILogService logService,
            ICategoryManager categoryManager,
            IEcomContext ecomContext,
            IUserContext userContext,
            Func<ScreenViewModel, ReceiveMethodSelectElementViewModel> receiveMethodVMFactory
            )
        {
            _errorTranslator = errorTranslator;
            _logService = logService;
            _categoryManager = categoryManager;
            _ecomContext = ecomContext;
            _userContext = userContext;

            ElementViewModels.Add(ReceiveMethodViewModel =
                receiveMethodVMFactory(this));

            // Invalid global state maps to Error and any other value to Default, replacing
            // whatever State held at that moment.
            ReceiveMethodViewModel
                .OnPropertyChanges(x => x.GlobalState)
                .Subscribe(state => State = state == ReceiveMethodSelectElementViewModel.GlobalVisualState.Invalid
                    ? VisualState.Error
                    : VisualState.Default)
                .AddTo(CloseDisposable);

            // The handler forwards synchronously and returns an already completed task because
            // PerformDebouncingTask takes a task-returning handler.
            ReceiveMethodViewModel.OpenAddressSelectionCommand
                .PerformDebouncingTask(p =>
                {
                    OpenAddressCheckCommand.Trigger(p);
                    return Task.CompletedTask;
                })
                .Subscribe()
                .AddTo(CloseDisposable);
        }

        public string Title => "Каталог";

        public string SearchPlaceholder => "Поиск товаров";

        public IList<CategoryItemViewModel> TopCategories
        {
            get => _topCategories;
            private set
            {
                // Assigning the same list instance again raises no notification.
                if (Equals(_topCategories, value)) return;
                _topCategories = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each read of this property builds a new sequence over the subject through Debounce with
        /// a delay of 300.
        /// </summary>
        public IObservable<CategoryViewModel.Parameter> NavigateNextCommand =>
            _navigateNext.Debounce(delay: 300);

        public IObservable<ProductsViewModel.Parameter> NavigateToProductsCommand =>
            _navigateToProducts.Debounce(delay: 300);

        public ReceiveMethodSelectElementViewModel ReceiveMethodViewModel { get; }

        private VisualState _state;

        public VisualState State
        {
            get => _state;
            set
            {
                if (_state == value) return;
                _state = value;
                RaisePropertyChanged();
            }
        }

        public bool IsAuthorized => _userContext.Authorized;

        /// <summary>
        /// InProgress is set before base.Start so the loading view shows at once. StartWith emits
        /// the current store, which triggers the first LoadCategories, and later store changes
        /// reload the catalog for as long as CloseDisposable keeps the subscription.
        /// </summary>
        public override async Task Start()
        {
            State = VisualState.InProgress;
            await base.Start();

            // Перезагружаем каталог при смене магазина
            _ecomContext.OnPropertyChanges(x => x.ActiveStore)
                .StartWith(_ecomContext.ActiveStore)
                .PerformDebouncingTask(_ => LoadCategories())
                .Subscribe()
                .AddTo(CloseDisposable);
        }

        /// <summary>
        /// Starts a new load without awaiting it, so the caller sees neither completion nor
        /// exceptions. The outcome shows only through State, TopCategories and the error texts.
        /// </summary>
        public void Retry()
        {
            LoadCategories().SafeFireAndForget();
        }

        /// <summary>
        /// Logs and reports a screen view on every resume, not only on the first start.
        /// </summary>
        public override async Task OnResumed()
        {
            await base.OnResumed();

            _logService.LogInfo("CatalogViewModel", "Открыт каталог", LogType.UserAction);
            AppAnalytics.Firebase.Screen("Item_list", "catalog");
        }

        /// <summary>
        /// SuperPrice and CashbackAvailable open a product list directly in promotion or cashback
        /// mode. None and every other type open the subcategory screen with a trail that starts
        /// with the tapped category's name.
        /// </summary>
        public void NavigateToCategory(CategoryItemViewModel itemViewModel)
        {
            AppAnalytics.Firebase.ButtonClick("catalog_tap_on_category");
            switch (itemViewModel.CategoryType)
            {
                case CategoryType.SuperPrice:
                    // The default sort is looked up by the category's own level. If DefaultSortMap
                    // is null, the sort selection is null.
                    _navigateToProducts.OnNext(new ProductsViewModel.Parameter(
                        title: itemViewModel.Category.Name,
                        code: itemViewModel.Code,
                        productsToLoadType: ProductsToLoad.Promotion,
                        sortSelection: itemViewModel.Category.DefaultSortMap?[itemViewModel.Category.CategoryLevel]));
                    break;
                case CategoryType.None:
                    _navigateNext.OnNext(new CategoryViewModel.Parameter(itemViewModel.Category)
                    {
                        Breadcrumbs = new List<string>
                        {
                            itemViewModel.Category.Name
                        }
                    });
                    break;
                case CategoryType.CashbackAvailable:
                    _navigateToProducts.OnNext(new ProductsViewModel.Parameter(
                        title: itemViewModel.Category.Name,
                        code: itemViewModel.Code,
                        productsToLoadType: ProductsToLoad.Cashback,
                        sortSelection: itemViewModel.Category.DefaultSortMap?[itemViewModel.Category.CategoryLevel]));
                    break;
                default:
                    _navigateNext.OnNext(new CategoryViewModel.Parameter(itemViewModel.Category)
                    {
                        Breadcrumbs = new List<string>
                        {
                            itemViewModel.Category.Name
                        }
                    });
                    break;
            }
            
        }

        /// <summary>
        /// On failure the previous TopCategories stay in place, State becomes Error, and the
        /// translated title and description feed the error view. On success the new list replaces
        /// the old one before State returns to Default.
        /// </summary>
        private async Task LoadCategories()
        {
            State = VisualState.InProgress;
            var getCategoriesResult = await _categoryManager.GetTopCategories();
            if (getCategoriesResult.IsFailure)
            {
                State = VisualState.Error;
                var error = _errorTranslator.Translate(getCategoriesResult.Error);
                ErrorTitle = error.Title;
                ErrorMessage = error.Description;
                return;
            }

            TopCategories = getCategoriesResult.Value;
            State = VisualState.Default;
        }
        
        /// <summary>
        /// Only the failure path writes these, so the last error texts remain after a later
        /// successful load.
        /// </summary>
        private string _errorTitle = string.Empty;
        private string _errorMessage = string.Empty;
        
        public string ErrorTitle
        {
            get => _errorTitle;
            set
            {
                if (string.Equals(_errorTitle, value, StringComparison.Ordinal)) return;
                _errorTitle = value;
                RaisePropertyChanged();
            }
        }
        
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal)) return;
                _errorMessage = value;
                RaisePropertyChanged();
            }
        }
    }
}
