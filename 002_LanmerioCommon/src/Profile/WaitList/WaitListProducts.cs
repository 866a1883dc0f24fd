/*
 * Keeps a local cache of the signed-in user's wait-list products, categories and category
 * previews, and copies the server's active-product count into events that drive a badge and a
 * filter button. Each server call first gets a saved token from the token service and then calls
 * WaitListService, mostly with the active store id. A failed token or a failed call makes the
 * method leave early. The login and logout handlers, Add and Remove are put on one shared
 * TaskQueue rather than run inline, while callers await LoadProductsInWaitList, UpdateBadge and
 * GetNotificationData directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.Profile.WaitList.Api;
using static Lanmerio.Common.Profile.WaitList.Api.WaitListDtos;
using Mapper = Lanmerio.Common.Ecom.Products.Mapper;

namespace Lanmerio.Common.Profile.WaitList
{
    [SuppressMessage("ReSharper", "FunctionNeverReturns")]
    public class WaitListProducts
    {
        public event EventHandler<int> OnProductsCountInWaitListChanged;
        public event EventHandler<bool> OnFilterButtonActiveChanged;
        public event Action<Product> UpdateProductState;
        public event Action OnProductRemoved;

        /// <summary>
        /// The setter raises OnProductsCountInWaitListChanged on every assignment, even when the
        /// value is the same. Load, Add and Remove compare before assigning so the event fires only
        /// on a change, while UpdateBadge and GetNotificationData assign without checking.
        /// </summary>
        public int ProductsCountInWaitList
        {
            get => _productsCountInWaitList;
            private set
            {
                _productsCountInWaitList = value;
                OnProductsCountInWaitListChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Like the count, every assignment raises OnFilterButtonActiveChanged, whether or not the
        /// value changed.
        /// </summary>
        public bool FilterButtonActive
        {
            get => _filterButtonActive;
            private set
            {
                _filterButtonActive = value;
                OnFilterButtonActiveChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// OnlyActive stores the filter passed to the last LoadProductsInWaitList call. IsError
        /// becomes true only when that call's service request fails.
        /// </summary>
        public bool OnlyActive { get; private set; }
        public bool IsError { get; private set; }
        
        private readonly WaitListService _waitListService;
        private readonly IUserContext _userContext;
        private readonly ILoginManager _loginManager;
        private readonly ITokenService _tokenService;
        private readonly IInfoMessageService _infoMessageService;
        private readonly IEcomContext _ecomContext;
        private readonly TaskQueue _waitListTaskQueue = new TaskQueue();
        /// <summary>
        /// LoadProductsInWaitList is the only method that fills _categories and _categoriesPreview.
        /// _productsInWaitList backs IsProductInWaitList and GetProductsByCategory.
        /// </summary>
        private readonly List<WaitListCategory> _categories = new List<WaitListCategory>();
        private readonly List<WaitListCategoryPreview> _categoriesPreview = new List<WaitListCategoryPreview>();
        private readonly List<Product> _productsInWaitList = new List<Product>();
        private int _productsCountInWaitList;
        private bool _filterButtonActive;

        public WaitListProducts(
            WaitListService waitListService,
            IUserContext userContext,
            ILoginManager loginManager,
            ITokenService tokenService,
            IInfoMessageService infoMessageService,
            IEcomContext ecomContext)
        {
            _waitListService = waitListService;
            _userContext = userContext;
            _loginManager = loginManager;
            _tokenService = tokenService;
            _infoMessageService = infoMessageService;
            _ecomContext = ecomContext;

            // After login, the cached product list and badge count are rebuilt through UpdateBadge
            // on the queue.
            _userContext.AfterLoggedIn += () => _waitListTaskQueue.Enqueue(() => UpdateBadge());
            // On logout, every cache is emptied and the count is set to 0, which raises the count
            // event. UpdateProductState(null) then tells subscribers to refresh all products.
            _userContext.AfterLoggedOut += () => _waitListTaskQueue.Enqueue(() =>
            {
                _productsInWaitList.Clear();
                ProductsCountInWaitList = 0;
                _categoriesPreview.Clear();
                _categories.Clear();
                UpdateProductState?.Invoke(null);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Products are matched by GimaId, not by reference, so a Product instance from another
        /// screen matches a cached entry with the same id.
        /// </summary>
        public bool IsProductInWaitList(Product product) => _productsInWaitList.Any(x => x.GimaId == product.GimaId);

        /// <summary>
        /// All three caches are cleared before the authorization and token checks. An unauthorized
        /// user or a token failure therefore ends with empty lists, while the count, the filter
        /// button and IsError keep their old values.
        /// </summary>
        public async Task LoadProductsInWaitList(string? selectedCategory = null, bool onlyActive = false)
        {
            OnlyActive = onlyActive;
            IsError = false;
            _categoriesPreview.Clear();
            _categories.Clear();
            _productsInWaitList.Clear();

            if (!_userContext.Authorized)
                return;
            

            var tokenResult = await _tokenService.SavedToken80();
            if (tokenResult.IsFailure)
                return;

            var token = tokenResult.Value.Token;

            var waitListResult = await _waitListService.WaitListProducts(token, _ecomContext.ActiveStore.Id, onlyActive, selectedCategory);

            if (waitListResult.IsSuccess)
            {
                var productsData = waitListResult.Value.Data;

                if (productsData.QtyActiveProductsInWaitList != ProductsCountInWaitList)
                {
                    ProductsCountInWaitList = productsData.QtyActiveProductsInWaitList;
                }

                // If the wait list is completely empty, the method returns before it sets
                // FilterButtonActive or raises UpdateProductState, so the filter button keeps its
                // previous state.
                if (!productsData.Categories.Any() && productsData.QtyAllProductsInWaitList == 0)
                    return;

                // The filter button depends only on active products. For example, 0 active out of
                // 5 total sets it to false.
                if (productsData.QtyActiveProductsInWaitList > 0)
                {
                    FilterButtonActive = true;
                }
                else
                {
                    FilterButtonActive = false;
                }

                _categoriesPreview.AddRange(productsData.CategoriesPreview);
                _categories.AddRange(productsData.Categories);
                
                // Flattens the products of every category into one list. A product listed under
                // two categories is added twice.
                _productsInWaitList.AddRange(productsData.Categories.SelectMany(x => x.Products.Select(p => Mapper.Map(p))));
                // A null argument means every product's state may have changed.
                UpdateProductState?.Invoke(null);
            }
            else
            {
                // On failure the count is forced to 0, the filter button is turned off and IsError
                // is set; the caches were already cleared above.
                if (ProductsCountInWaitList != 0)
                    ProductsCountInWaitList = 0;
                FilterButtonActive = false;
                IsError = true;
            }
        }

        /// <summary>
        /// Unlike LoadProductsInWaitList, this clears only the product list and always asks for the
        /// unfiltered, all-category list. It leaves categories, the filter button and IsError
        /// untouched and does not raise UpdateProductState.
        /// </summary>
        public async Task UpdateBadge()
        {
            _productsInWaitList.Clear();

            if (!_userContext.Authorized)
                return;

            var tokenResult = await _tokenService.SavedToken80();
            if (tokenResult.IsFailure)
                return;

            var token = tokenResult.Value.Token;

            var waitListResult = await _waitListService.WaitListProducts(token, _ecomContext.ActiveStore.Id, false, null);

            if (waitListResult.IsSuccess)
            {
                ProductsCountInWaitList = waitListResult.Value.Data.QtyActiveProductsInWaitList;
                _productsInWaitList.AddRange(waitListResult.Value.Data.Categories.SelectMany(x => x.Products.Select(p => Mapper.Map(p))));
            }
        }

        /// <summary>
        /// Returns at once; the work runs later on the queue. An unauthorized user gets the login
        /// flow started instead, and nothing is added.
        /// </summary>
        public void Add(Product product, Action showInfoPopup)
        {
            _waitListTaskQueue
               .Enqueue(async () =>
                {
                    if (!_userContext.Authorized)
                    {
                        _loginManager.LoginAsync(false, true).SafeFireAndForget();
                        return;
                    }

                    var tokenResult = await _tokenService.SavedToken80();
                    if (tokenResult.IsFailure)
                    {
                        ShowErrorAddingToWaitList();
                        return;
                    }

                    var token = tokenResult.Value.Token;

                    // GimaId must be a numeric string, because int.Parse throws otherwise.
                    var addResult = await _waitListService.Add(token, int.Parse(product.GimaId), _ecomContext.ActiveStore.Id);
                    if (addResult.IsFailure)
                    {
                        ShowErrorAddingToWaitList();
                        return;
                    }

                    if (addResult.Value.Data.QtyActiveProductsInWaitList != ProductsCountInWaitList)
                    {
                        ProductsCountInWaitList = addResult.Value.Data.QtyActiveProductsInWaitList;
                    }

                    // The local cache is updated only after the server confirms the add.
                    // showInfoPopup runs last and may be null.
                    _productsInWaitList.Add(product);
                    UpdateProductState?.Invoke(product);
                    showInfoPopup?.Invoke();
                })
               .SafeFireAndForget();
        }

        /// <summary>
        /// Unlike Add, there is no authorization check. The delete request sends only the token and
        /// the product id, with no store id.
        /// </summary>
        public void Remove(Product product)
        {
            _waitListTaskQueue
               .Enqueue(async () =>
                {
                    var tokenResult = await _tokenService.SavedToken80();
                    if (tokenResult.IsFailure)
                    {
                        ShowErrorDeletingFromWaitList();
                        return;
                    }

                    var token = tokenResult.Value.Token;

                    var deleteResult = await _waitListService.Delete(token, int.Parse(product.GimaId));
                    if (deleteResult.IsFailure)
                    {
                        ShowErrorDeletingFromWaitList();
                        return;
                    }

                    if (deleteResult.Value.Data.QtyActiveProductsInWaitList != ProductsCountInWaitList)
                    {
                        ProductsCountInWaitList = deleteResult.Value.Data.QtyActiveProductsInWaitList;
                    }
                    
                    // Removes the first cached entry with the same GimaId. If there is none,
                    // FirstOrDefault gives null, List.Remove(null) returns false, and the list
                    // stays as it was.
                    _productsInWaitList.Remove(_productsInWaitList.FirstOrDefault(x => x.GimaId == product.GimaId)!);

                    UpdateProductState?.Invoke(product);
                    OnProductRemoved?.Invoke();
                })
               .SafeFireAndForget();
        }

        /// <summary>
        /// Returns (null, false, 0) on a token failure, a call failure, or when no notification is
        /// required. The count is updated only when a notification is required.
        /// </summary>
        public async Task<(Product? Product, bool NotificationRequired, int ProductsCount)> GetNotificationData()
        {
            var tokenResult = await _tokenService.SavedToken80();
            if (tokenResult.IsFailure)
                return (null, false, 0);

            var token = tokenResult.Value.Token;

            var result = await _waitListService.GetNotification(token, _ecomContext.ActiveStore.Id);
            if (result.IsFailure)
                return (null, false, 0);

            if (!result.Value.DataForNotification.NotificationRequired)
                return (null, false, 0);

            ProductsCountInWaitList = result.Value.DataForNotification.QtyActiveProductsInWaitList;
            // The third element is QtyProductsForNotification, not the active count. For example,
            // with 7 active products and 2 ready for notification, the badge becomes 7 and the
            // tuple carries 2.
            return (
                result.Value.DataForNotification.Data.Product != null
                    ? Mapper.Map(result.Value.DataForNotification.Data.Product)
                    : null, result.Value.DataForNotification.NotificationRequired,
                result.Value.DataForNotification.QtyProductsForNotification);
        }

        /// <summary>
        /// Returns the internal list itself, so a caller sees it emptied by the next load or
        /// logout.
        /// </summary>
        public List<WaitListCategory> GetCategoriesWithProducts() 
            => _categories;

        /// <summary>
        /// Builds new view models from the previews on every call.
        /// </summary>
        public List<WaitListCategoryItemViewModel> GetWaitListCategoriesItems() 
            => _categoriesPreview.Select(x => new WaitListCategoryItemViewModel(x)).ToList();

        private void ShowErrorAddingToWaitList()
        {
            _infoMessageService.ShowSnackbar("Не удалось подписаться на товар", SnackbarImage.Error, 0);
        }
        
        private void ShowErrorDeletingFromWaitList()
        {
            _infoMessageService.ShowSnackbar("Не удалось отписаться от товара", SnackbarImage.Error, 0);
        }

        /// <summary>
        /// Where is lazy, so the result reflects the product list at the moment it is enumerated,
        /// not at the moment of the call.
        /// </summary>
        public IEnumerable<Product> GetProductsByCategory(string categoryCode) 
            => _productsInWaitList.Where(x => x.CategoryCodes.Any(a => a.Code == categoryCode));
    }
}
