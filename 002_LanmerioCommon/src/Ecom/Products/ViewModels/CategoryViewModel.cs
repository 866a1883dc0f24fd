/*
 * Shows the subcategories of one catalog category as an expandable list and sends taps on leaf
 * rows on to a product list. Each load fetches the whole top-category tree again, finds this
 * category by Id and rebuilds the rows from its fresh children. If the fetch fails or the category
 * is gone, the screen requests dismissal. After a successful load, an adult category shows an age
 * gate unless consent is already recorded. A store change sets a flag through a subscription that
 * lasts until close, so OnResumed reloads after a change made while away; while the screen is
 * resumed, a second subscription reloads at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Managers.Dialogs;
using Lanmerio.Common.Promotions.ExtraPromotions;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Home;

namespace Lanmerio.Common.Ecom.Products.ViewModels
{
    public class CategoryViewModel : ScreenViewModel
    {
        private Category _category;
        private readonly IEcomContext _ecomContext;
        private readonly ICurrentStoreSelectDialog _curretnStoreSelectDialog;
        private readonly ILogService _logService;
        private readonly IExtraPromotionService _extraPromotionService;
        private readonly ICategoryManager _categoryManager;
        /// <summary>
        /// Holds the incoming breadcrumb trail, which later navigation extends.
        /// </summary>
        private readonly CategoryViewModel.Parameter _parameter;

        private VisualState _state = VisualState.Default;
        /// <summary>
        /// Set by the Start subscription on any store change. OnResumed checks and clears it, and
        /// the resumed subscription also clears it when it reloads.
        /// </summary>
        private bool _activeStoreWasChanged;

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

        public ObservableRangeCollection<CategoryItemViewModel> Categories { get; } = new();

        private readonly Subject<Unit> _onDismiss = new();
        /// <summary>
        /// Emits the token that IDataBroker.Push returns for the product-list parameter, so the
        /// view receives only that token.
        /// </summary>
        private readonly Subject<BrokerToken> _navigateNext = new();
        private readonly IDataBroker _dataBroker;

        public CategoryViewModel(
            CategoryViewModel.Parameter parameter,
            IEcomContext ecomContext,
            ICurrentStoreSelectDialog curretnStoreSelectDialog,
            ILogService logService,
            IExtraPromotionService extraPromotionService,
            ICategoryManager categoryManager,
            IDataBroker dataBroker)
        {
            _parameter = parameter;
            _extraPromotionService = extraPromotionService;
            _category = parameter.Category;
            _ecomContext = ecomContext;
            _curretnStoreSelectDialog = curretnStoreSelectDialog;
            _logService = logService;
            _categoryManager = categoryManager;
            _dataBroker = dataBroker;
        }

        public string Title => _category.Name;
        public long CategoryId => _category.Id;
        
        public bool IsAdult => _category.IsAdult;
        
        public string SearchPlaceholder => "Поиск товаров";
        
        public IObservable<BrokerToken> NavigateNextCommand => _navigateNext.Debounce(delay: 300);

        /// <summary>
        /// A failed load, a missing category and a refused age gate all request dismissal through
        /// this stream.
        /// </summary>
        public IObservable<Unit> OnDismiss => _onDismiss.Debounce(delay: 300);

        /// <summary>
        /// The first load runs before the store subscription exists. The age gate is offered only
        /// if that load succeeded.
        /// </summary>
        public override async Task Start()
        {
            await base.Start();
            var isLoaded = await ReloadCategories();
            
            // Перезагружаем каталог при смене магазина
            _ecomContext.OnPropertyChanges(x => x.ActiveStore)
                .Subscribe(_ => _activeStoreWasChanged = true)
                .AddTo(CloseDisposable);
            
            if (isLoaded)
            {
                await OpenAgeGateOrNothing();
            }
        }
        
        private async Task OpenAgeGateOrNothing()
        {
            // The dialog opens only for an adult category when the context's agreement is not Yes.
            // None and No dismiss the screen; Yes opens the promotion flow with this screen.
            if (_ecomContext.AgeGateAgreement != AgreeState.Yes && _category.IsAdult)
            {
                switch (await _curretnStoreSelectDialog.ShowAgeGateDialogAsync())
                {
                    case AgreeState.None:
                    case AgreeState.No:
                        _onDismiss.OnNext(Unit.Default);
                        break;
                    case AgreeState.Yes:
                        _extraPromotionService.OpenPromotionDirectly(this);
                        break;
                }
            }
        }

        public override async Task OnResumed()
        {
            await base.OnResumed();
            _logService.LogInfo("CategoryViewModel", "Открыт список подкатегорий", LogType.UserAction);
            AppAnalytics.Firebase.Screen("Item_list", _category.Name);
            
            // A store change made while the screen was away is handled here with one reload. The
            // subscription below is then attached to PauseDisposable instead of CloseDisposable
            // and is created again on every resume.
            if (_activeStoreWasChanged)
            {
                _activeStoreWasChanged = false;
                var isLoaded = await ReloadCategories();
                if (isLoaded)
                {
                    await OpenAgeGateOrNothing();
                }
            }

            // Перезагружаем каталог при смене магазина
            _ecomContext.OnPropertyChanges(x => x.ActiveStore)
                .PerformTask(async _ =>
                {
                    _activeStoreWasChanged = false;
                    var isLoaded = await ReloadCategories();
                    if (isLoaded)
                    {
                        await OpenAgeGateOrNothing();
                    }
                })
                .Subscribe()
                .AddTo(PauseDisposable);
        }
        
        public void ToggleCategoryIfNeeded(CategoryItemViewModel selectedItem)
        {
            AppAnalytics.Firebase.ButtonClick("catalog_tap_on_sub_category");
            // Rows that are not Expandable or have no child rows navigate to products. Expandable
            // rows toggle their children instead.
            if (!selectedItem.Category.Expandable || selectedItem.Categories == null ||
                selectedItem.Categories.Count < 1)
            {
                // The trail copies the incoming breadcrumbs, then adds the parent's name for a
                // child row, then the tapped name. For example, incoming [A] and child B under
                // parent P give [A, P, B], while a top row C gives [A, C].
                var breadcrumbs = new List<string>();
                _parameter.Breadcrumbs?.ForEach(b => breadcrumbs.Add(b));
                if (selectedItem is SubCategoryItemViewModel subCategoryItem && subCategoryItem.Parent != null)
                {
                    breadcrumbs.Add(subCategoryItem.Parent.Name);
                }

                breadcrumbs.Add(selectedItem.Category.Name);
                _navigateNext.OnNext(_dataBroker.Push(new CatalogProductsViewModel.Parameter(
                    selectedItem.Category,
                    breadcrumbs
                )));
                return;
            }

            if (!selectedItem.IsExpanded)
            {
                // This synthetic row reuses the parent's Code, Id, sort map and items. It is not
                // expandable and has no parent, so tapping it navigates to products for the
                // parent's Id without adding a parent breadcrumb.
                var Category = new Category
                {
                    Name = "Все",
                    Code = selectedItem.Code,
                    Id = selectedItem.Id,
                    DefaultSortMap = selectedItem.Category.DefaultSortMap,
                    Items = selectedItem.Category.Items,
                    Expandable = false

                };

                // The order is selected row, synthetic row, then children. For example, a selected
                // row at index 2 with 3 children puts the synthetic row at 3 and the children at 4
                // to 6.
                Categories.Insert(Categories.IndexOf(selectedItem) + 1, new SubCategoryItemViewModel(Category, null));
                
                Categories.InsertRange(Categories.IndexOf(selectedItem) + 2, selectedItem.Categories.Select(item => new SubCategoryItemViewModel(item, selectedItem.Category)));
            }
            else
            {
                // Removes the synthetic row plus one row per child: with 3 children, the 4 rows
                // after the selected one. This assumes selectedItem.Categories has the same count
                // as when the row was expanded.
                Categories.RemoveRange(Categories.IndexOf(selectedItem) + 1, selectedItem.Categories.Count + 1);
            }

            // Only the expand and collapse paths reach this line; the navigation branch returns
            // earlier.
            selectedItem.IsExpanded = !selectedItem.IsExpanded;
        }

        private async Task<bool> ReloadCategories()
        {
            State = VisualState.InProgress;
            var getCategoriesResult = await _categoryManager.GetTopCategories();

            if (getCategoriesResult.IsFailure)
            {
                _onDismiss.OnNext(Unit.Default);
                State = VisualState.Default;
                return false;
            }

            // Searches through Items recursively, so the category is found at any nesting level up
            // to 10, not only among the top rows.
            var current = getCategoriesResult.Value.Select(x => x.Category).FirstOrDefaultRecursive(
                x => x.Id == CategoryId, x => x.Items, maxDepth: 10);
            if (current == null)
            {
                _onDismiss.OnNext(Unit.Default);
                State = VisualState.Default;
                return false;
            }

            // Replacing _category refreshes Title and IsAdult. The list is rebuilt from direct
            // items only, so any rows added by expanding are dropped.
            _category = current;
            Categories.Clear();
            Categories.AddRange(_category.Items.Select(items => new CategoryItemViewModel(items)));
            State = VisualState.Default;
            return true;
        }

        public class Parameter
        {
            public Parameter(Category category)
            {
                Category = category;
            }

            public Category Category { get; }

            /// <summary>
            /// Optional; null is treated as an empty trail when navigating on.
            /// </summary>
            public List<string>? Breadcrumbs { get; set; }
        }
    }
}
