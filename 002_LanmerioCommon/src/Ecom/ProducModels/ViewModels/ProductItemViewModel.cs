/*
 * View model for one product cell in a listing. It turns a Product's price, stock, discount,
 * cashback, rating and image data into display strings and flags, and tracks how much of the
 * product is in the Cart. Cart events and the add and remove commands feed one shared value,
 * ItemsInCartCount, whose setter re-raises every property derived from it. Each subscription made
 * in the constructor is registered with the caller's closeDisposable collection, so its owner
 * controls how long the view model keeps listening. A short-lived quantity control is shown after
 * tapping add on an item already in the cart and is hidden again by a cancellable timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Managers.Dialogs;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Profile.WaitList;
using AsyncAwaitBestPractices;

namespace Lanmerio.Common.Ecom.ProducModels.ViewModels
{
    public class ProductItemViewModel : BaseItemViewModel
    {
        /// <summary>
        /// Caps the badge list at two entries, and is also the shop-count threshold above which the
        /// discount badge counts as a multi-shop case.
        /// </summary>
        private const int BadgesLimit = 2;

        // fields
        private readonly Cart.Cart _cart;
        private readonly IEcomImageLinkProvider _ecomImageLinkProvider;
        private readonly CheckProductUseCase _checkUseCase;
        private readonly IModificationsDialogService _modificationsDialogService;
        private readonly IUserContext _userContext;
        private readonly ILoginManager _loginManager;
        private readonly IEcomTracker _ecomTracker;
        private readonly IEcomContext _ecomContext;
        private readonly IAdminContext _adminContext;
        private readonly IShowQtyDialog _showQtyDialog;

        /// <summary>
        /// Belongs to the pending auto-hide of the quantity controls; each new show replaces it, so
        /// only the latest timer can hide them.
        /// </summary>
        private CancellationTokenSource? _changeQtyTimerToken;

        private SubscribeProductButtonViewModel _subscribeProductButtonViewModel;
        private List<string> _breadcrumbs = new List<string>();
        private List<ProductBadge> _visibleBadges = new List<ProductBadge>();
        private string _nPlusOneText = string.Empty;
        private double _itemsInCartCount;
        private bool _isChangeQtyVisible;
        private bool _inStockOtherShops;
        private bool _inStock;
        private string _availableInShopText;
        private string? _manualInputQty = string.Empty;
        private UICommand<AvailableShopsPopupViewModel.Parameter> _openAvailableShopsCommand =
            new UICommand<AvailableShopsPopupViewModel.Parameter>();

        /// <summary>
        /// Order matters: Product is set first because the factories and every later step read it,
        /// and ItemsInCartCount is seeded before Code and the badges, which read ProductOffer and
        /// InStock.
        /// </summary>
        public ProductItemViewModel(Product product,
            Cart.Cart cart,
            IAdminContext adminContext,
            IEcomImageLinkProvider ecomImageLinkProvider,
            ICollection<IDisposable> closeDisposable,
            CheckProductUseCase checkUseCase,
            IModificationsDialogService modificationsDialogService,
            IUserContext userContext,
            ILoginManager loginManager,
            Func<Product, FavoritesButtonViewModel> favoritesButtonViewModelFactory,
            Func<Product, SubscribeProductButtonViewModel> subscribeProductButtonViewModelFactory,
            IEcomTracker ecomTracker,
            IEcomContext ecomContext,
            IShowQtyDialog showQtyDialog)
        {
            Product = product;

            _cart = cart;
            _adminContext = adminContext;
            _ecomImageLinkProvider = ecomImageLinkProvider;
            _checkUseCase = checkUseCase;
            _modificationsDialogService = modificationsDialogService;
            _userContext = userContext;
            _loginManager = loginManager;
            _ecomTracker = ecomTracker;
            _ecomContext = ecomContext;
            _showQtyDialog = showQtyDialog;

            FavoritesButtonViewModel = favoritesButtonViewModelFactory.Invoke(Product);
            SubscribeProductButtonViewModel = subscribeProductButtonViewModelFactory.Invoke(Product);

            // Without modifications the first cart line with this Id gives the count, or 0 if
            // there is none; with modifications every matching line is summed, e.g. lines of 1 and
            // 2 give 3.
            ItemsInCartCount =
                !product.Modifications.Any()
                    ? _cart.Items.FirstOrDefault(i => i.Id == product.Id)?.Qty ?? 0
                    : _cart.Items.Where(i => i.Id == product.Id)
                    .Sum(c => c.Qty);

            // Both ItemCountChanged and ItemReceivedOnUpdate are routed to OnItemCountChanged, so
            // local changes and cart updates refresh the count the same way.
            Observable
                .FromEvent<Action<ProductOffer>, ProductOffer>(h => _cart.ItemCountChanged += h, h => _cart.ItemCountChanged -= h)
                .Subscribe(OnItemCountChanged)
                .AddTo(closeDisposable);

            Observable
                .FromEvent<Action<ProductOffer>, ProductOffer>(h => _cart.ItemReceivedOnUpdate += h, h => _cart.ItemReceivedOnUpdate -= h)
                .Subscribe(OnItemCountChanged)
                .AddTo(closeDisposable);

            // Each command runs its cart task through PerformDebouncingTask, and the resulting
            // subscription lives as long as closeDisposable.
            AddOneItemToCartCommand
                .PerformDebouncingTask(
                    () => AddOneItemToCartAsync())
                .Subscribe()
                .AddTo(closeDisposable);

            RemoveOneItemFromCartCommand
                .PerformDebouncingTask(() => RemoveOneItemFromCartAsync())
                .Subscribe()
                .AddTo(closeDisposable);

            // StartWith runs OnCartChanged once on subscription against the current items, then
            // again on every CartChanged.
            _cart.CartChanged
                .StartWith(_cart.Items)
                .Subscribe(_ => OnCartChanged())
                .AddTo(closeDisposable);

            var hasOtherShops = (Product.Stock?.Shops?.Count ?? 0) > 0;

            InStock = (Product.Stock?.Qty ?? 0) > 0;
            // Other shops only count when nothing is in stock here, at least one shop is listed
            // and a receiving method has been chosen; ReceivingMethodNotSelected is read once here
            // and not re-evaluated later.
            InStockOtherShops = !InStock && hasOtherShops && !ReceivingMethodNotSelected;

            // Counts ending in 1 (e.g. 1 or 21) take the first word; when Shops is null the modulo
            // yields null, the plural word is used and the number prints empty.
            AvailableInShopText = $"Есть в {Product.Stock?.Shops?.Count} " +
                                      (Product.Stock?.Shops?.Count % 10 == 1
                                          ? "магазине"
                                          : "магазинах");

            // ProductOffer is built from the current ItemsInCartCount, so this must follow the
            // seeding above.
            Code = ProductOffer.Code ?? string.Empty;

            // Runs last because the badge rules read InStock, which is assigned just before.
            SetupProductBadgesVisibility();
        }

        private void SetupProductBadgesVisibility()
        {
            var visibleBadges = new List<ProductBadge>();
            // Multi case: no receiving method, a PriceFrom value and more than two shops, e.g.
            // three shops with PriceFrom set hides the discount badge.
            var isMulti = ReceivingMethodNotSelected &&
                          Product.Stock?.PriceFrom != null &&
                          Product.Stock?.Shops?.Count > BadgesLimit;

            if (IsSaleActive && (InStock || ReceivingMethodNotSelected) && !isMulti)
            {
                visibleBadges.Add(ProductBadge.Discount);
            }

            // Delayed cashback is shown whatever the stock; ordinary cashback needs stock here or
            // no receiving method.
            if (Product.Cashback?.IsDelayed == true)
            {
                visibleBadges.Add(ProductBadge.DelayedCashback);
            }
            else if (Product.Cashback != null && (InStock || ReceivingMethodNotSelected))
            {
                visibleBadges.Add(ProductBadge.Cashback);
            }

            // The new-product badge appears when either the sale or the cashback is missing, not
            // only when both are.
            if (ProductOffer.IsNew && (!IsSaleActive || !IsCashbackAvailable) && (InStock || ReceivingMethodNotSelected))
            {
                visibleBadges.Add(ProductBadge.NewProduct);
            }

            if (_adminContext.AppConfig?.StampsConfig?.ShowStampsToCurrentUser == true &&
                Product.Collectible?.Stamps > 0)
            {
                visibleBadges.Add(ProductBadge.Stamps);
            }

            // Insertion order sets priority: Discount, cashback, NewProduct, Stamps; e.g.
            // discount, cashback and new keep only discount and cashback.
            VisibleBadges = visibleBadges.Take(BadgesLimit).ToList();
        }

        public FavoritesButtonViewModel FavoritesButtonViewModel { get; }

        public SubscribeProductButtonViewModel SubscribeProductButtonViewModel
        {
            get => _subscribeProductButtonViewModel;
            private set
            {
                // For lists and view models Equals compares references unless overridden, so a new
                // instance with the same content still raises the change.
                if (Equals(_subscribeProductButtonViewModel, value))
                {
                    return;
                }

                _subscribeProductButtonViewModel = value;
                RaisePropertyChanged(nameof(SubscribeProductButtonViewModel));
            }
        }

        public Product Product { get; }

        public List<string> Breadcrumbs
        {
            get => _breadcrumbs;
            set
            {
                if (Equals(_breadcrumbs, value))
                {
                    return;
                }

                _breadcrumbs = value;
                RaisePropertyChanged(nameof(Breadcrumbs));
            }
        }

        public List<ProductBadge> VisibleBadges
        {
            get => _visibleBadges;
            private set
            {
                if (Equals(_visibleBadges, value))
                {
                    return;
                }

                _visibleBadges = value;
                RaisePropertyChanged(nameof(VisibleBadges));
            }
        }

        // product information
        public string Name => Product.Name ?? Product.Title;
        /// <summary>
        /// A sale needs both a discount and an old price; either one alone is not treated as a
        /// sale.
        /// </summary>
        public bool IsSaleActive => Product.Discount != null && Product.OldPrice != null;
        public bool SaleAndInStock => IsSaleActive && InStock;
        public bool LoyaltySaleAndInStock => SaleAndInStock && (Product.Discount?.IsLoyaltyProgramDiscount ?? false);

        public bool IsNPlusOneBadgeSmall { get; } = false;

        public string NPlusOneText
        {
            get => _nPlusOneText;
            set
            {
                if (string.Equals(_nPlusOneText, value))
                {
                    return;
                }

                _nPlusOneText = value;
                RaisePropertyChanged(nameof(NPlusOneText));
            }
        }

        // product information
        public string Price => CalculatePrice();

        /// <summary>
        /// Price and buttons show when stock is here, no receiving method is chosen, or another
        /// shop has it.
        /// </summary>
        public bool IsPriceAndActionsVisible => InStock || ReceivingMethodNotSelected || InStockOtherShops;

        // rating
        public bool HasRating => Product.Rate != null && Product.Rate.ReviewsCount > 0;
        /// <summary>
        /// The 0.# format drops a trailing zero, e.g. 4.0 shows as "4" and 4.56 as "4.6".
        /// </summary>
        public string Rating => HasRating ? $"{Product.Rate?.Rating:0.#}" : "Нет отзывов";
        public string ReviewsCount => $"{Product.Rate?.ReviewsCount}";

        // cashback
        public string Code { get; }
        public bool IsCashbackAvailable => Product.Cashback != null;
        public string CashbackAmount => $"{Product.Cashback?.Amount}%";
        /// <summary>
        /// Missing collectible data shows as "+0".
        /// </summary>
        public string StampsAmount => $"+{Product?.Collectible?.Stamps ?? 0}";

        // total price
        private double TotalPrice => ProductOffer.Price * ItemsInCartCount;

        /// <summary>
        /// C2 formats with the current culture's currency symbol and two decimals.
        /// </summary>
        public string SubTotalPrice => $"{TotalPrice:C2}";

        /// <summary>
        /// True whenever the product has a price object, whatever its contents.
        /// </summary>
        public bool IsUnitTypeShownAtRecomendations
        {
            get
            {
                if (Product.Price is null)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Falls back to the Unit type when no price is present.
        /// </summary>
        public string ItemsInCartCountPresentation =>
            ProductsConverter.FromProductToQty(ItemsInCartCount, Product.Price?.UnitType ?? ProductUnitType.Unit, true, true);

        public string PerUnitAlias => "Цена за " + (Product.Price?.UnitType ?? ProductUnitType.Unit).ToPerUnitString();

        /// <summary>
        /// A null OldPrice interpolates to an empty string.
        /// </summary>
        public string OldPrice => $"{Product.OldPrice?.Value:F2}";

        // Discount
        public string DiscountValue => Product.Discount is null ? string.Empty : $"-{Product.Discount.ValueInPercent}";

        /// <summary>
        /// The slash in dd/MM is the culture's date separator, not a literal character.
        /// </summary>
        public string DiscountEndDate => Product.Discount is null
            ? string.Empty
            : $"до {Product.Discount.EndDate:dd/MM}";

        public string ByLoyaltyProgramText => "по карте Маркетон";

        /// <summary>
        /// Uses the main image id, else the first media id; a null link becomes an empty string.
        /// </summary>
        public string ImageUrl => _ecomImageLinkProvider.BuildLink(Product.Image?.Id ?? Product.Media?.FirstOrDefault()) ?? "";

        public double ItemsInCartCount
        {
            get => _itemsInCartCount;
            // Every property computed from the count is re-raised, including ProductOffer, which
            // is rebuilt from it on each read.
            private set
            {
                if (_itemsInCartCount == value)
                {
                    return;
                }

                _itemsInCartCount = value;
                RaisePropertyChanged(nameof(TotalPrice));
                RaisePropertyChanged(nameof(SubTotalPrice));
                RaisePropertyChanged(nameof(ItemsInCartCountPresentation));
                RaisePropertyChanged(nameof(CanRemove));
                RaisePropertyChanged(nameof(ProductOffer));
                RaisePropertyChanged(nameof(ItemsInCartCount));
            }
        }

        /// <summary>
        /// Asks the cart on every read; OnItemCountChanged raises it so bindings re-query.
        /// </summary>
        public bool CanAdd => _cart.CanBeAdded(Product.Id);
        
        public bool CanRemove => ItemsInCartCount > 0;
        public UICommand AddOneItemToCartCommand { get; } = new UICommand();
        public UICommand RemoveOneItemFromCartCommand { get; } = new UICommand();
        public bool IsChangeQtyVisible
        {
            get => _isChangeQtyVisible;
            private set
            {
                if (_isChangeQtyVisible == value)
                {
                    return;
                }

                _isChangeQtyVisible = value;
                RaisePropertyChanged(nameof(IsChangeQtyVisible));
            }
        }

        public bool InStockOtherShops
        {
            get => _inStockOtherShops;
            private set
            {
                if (_inStockOtherShops == value)
                {
                    return;
                }
                _inStockOtherShops = value;
                RaisePropertyChanged(nameof(IsPriceAndActionsVisible));
                RaisePropertyChanged(nameof(InStockOtherShops));
            }
        }

        public bool InStock
        {
            get => _inStock;
            private set
            {
                if (_inStock == value)
                {
                    return;
                }

                _inStock = value;
                RaisePropertyChanged(nameof(SaleAndInStock));
                RaisePropertyChanged(nameof(LoyaltySaleAndInStock));
                RaisePropertyChanged(nameof(IsPriceAndActionsVisible));
                RaisePropertyChanged(nameof(InStock));
            }
        }
        /// <summary>
        /// Read live from the context, unlike the stock flags set once in the constructor.
        /// </summary>
        public bool ReceivingMethodNotSelected => _ecomContext.ReceivingMethodNotSelected;

        public string OutOfStockText { get; } = "Нет в наличии";

        public string AvailableInShopText
        {
            get => _availableInShopText;
            private set
            {
                if (string.Equals(_availableInShopText, value))
                {
                    return;
                }
                _availableInShopText = value;
                RaisePropertyChanged(nameof(AvailableInShopText));
            }
        }

        public string NewProductText { get; } = "новинка";

        #region Qty  

        public string QtyDialogTitle { get; } = "Количество товара";
        public string QtyDialogClose { get; } = "Закрыть";
        public string QtyDialogDone { get; } = "Готово";

        /// <summary>
        /// Two-way text for the quantity dialog; it is not parsed here.
        /// </summary>
        public string ManualInputQty
        {
            get => _manualInputQty;
            set
            {
                if (string.Equals(_manualInputQty, value))
                {
                    return;
                }

                _manualInputQty = value;
                RaisePropertyChanged(nameof(ManualInputQty));
            }
        }

        public AttributedText NoMoreGoods => new AttributedText("Товар закончился!");
        #endregion

        /// <summary>
        /// Each read builds a new offer with no modifications, so changing one offer's Qty affects
        /// no other.
        /// </summary>
        public ProductOffer ProductOffer => Product.CreateOffer(ItemsInCartCount, new List<SelectedModification>());

        public UICommand<AvailableShopsPopupViewModel.Parameter> OpenAvailableShopsCommand
        {
            get => _openAvailableShopsCommand;
            set
            {
                if (Equals(_openAvailableShopsCommand, value))
                {
                    return;
                }

                _openAvailableShopsCommand = value;
                RaisePropertyChanged(nameof(OpenAvailableShopsCommand));
            }
        }

        // methods
        public void AddToCart()
        {
            // Analytics are sent before the login check, so unauthorized taps are still recorded.
            AppAnalytics.Digenetica.ViewProduct(Product, Breadcrumbs);

            if (!_userContext.Authorized)
            {
                // Login is started without awaiting and nothing is added; the user must tap again
                // after signing in.
                _loginManager.LoginAsync(false, true);
                return;
            }

            // When the product is already in the cart a tap only reveals the quantity controls.
            if (ItemsInCartCount > 0)
            {
                OnChangeQtySetVisible();
            }
            else
            {
                AddOneItemToCartAsync().SafeFireAndForget();
            }
        }

        public void ProductWasViewed(IYandexMetricaScreenViewModel screenViewModel)
        {
            // Forwards the listing view with the screen context for tracking.
            _ecomTracker.ViewProductCellInListing(Product, screenViewModel);
        }

        public void OnQtyEnteredManually(ProductItemViewModel itemViewModel, string newQtyWithAlias)
        {
            // The quantity dialog service does the parsing and updating for this item.
            _showQtyDialog.OnQtyEnteredManually(itemViewModel, newQtyWithAlias);
        }

        public async Task OnChangeQtyDoneButtonClick(ProductItemViewModel cartItemViewModel)
        {
            await _showQtyDialog.OnChangeQtyDoneButtonClick(cartItemViewModel);
        }

        /// <summary>
        /// Adds one basket step, not one unit, and returns the cart's result; derived types may
        /// override it.
        /// </summary>
        protected virtual async Task<bool> AddOneItemToCartAsync()
        {
            var offer = ProductOffer;
            offer.Qty = Product.BasketStep;
            return await _cart.AddItem(offer);
        }

        private async Task RemoveOneItemFromCartAsync()
        {
            // Only the first cart line with this Id is affected, even if modifications give
            // several lines.
            var item = _cart.Items.FirstOrDefault(i => i.Id == Product.Id);

            if (item != null)
            {
                IsChangeQtyVisible = false;

                // The total count is compared with the line's step, e.g. count 3 and step 1
                // decrements to 2, while count 1 removes the line.
                if (ItemsInCartCount > item.BasketStep)
                {
                    await _cart.DecrementItemQty(item, Product.BasketStep);
                }
                else
                {
                    await _cart.RemoveItem(item);
                    // Zeroed locally at once rather than waiting for a cart event.
                    ItemsInCartCount = 0;
                }
            }
        }

        private void OnItemCountChanged(ProductOffer productOffer)
        {
            // Offers for other products leave the count alone, but CanAdd is raised for every
            // offer.
            if (productOffer.Id == Product.Id)
            {
                // Offers with modifications sum all matching cart lines; plain offers use their
                // own Qty.
                ItemsInCartCount = productOffer.SelectedModifications.Any()
                    ? _cart.Items.Where(c => c.Id == productOffer.Id)
                    .Sum(c => c.Qty)
                    : productOffer.Qty;
            }

            RaisePropertyChanged(nameof(CanAdd));
        }

        private void OnCartChanged()
        {
            // Only resets when the product has left the cart; other changes arrive through the
            // item events.
            if (_cart.Items.All(i => i.Id != Product.Id))
            {
                ItemsInCartCount = 0;
            }
        }

        private void OnChangeQtySetVisible()
        {
            IsChangeQtyVisible = true;
            // Cancelling the previous token makes a second tap restart the three-second window.
            _changeQtyTimerToken?.Cancel();
            _changeQtyTimerToken = new CancellationTokenSource();

            OnChangeQtySetVisibleAsync(_changeQtyTimerToken.Token).SafeFireAndForget();
        }

        private async Task OnChangeQtySetVisibleAsync(CancellationToken token)
        {
            // The delay itself ignores the token, so it always waits the full three seconds and
            // checks cancellation afterwards.
            await Task.Delay(3000);

            if (token.IsCancellationRequested)
                return;

            IsChangeQtyVisible = false;
        }

        /// <summary>
        /// With a receiving method chosen: local stock shows the exact price, else PriceFrom, else
        /// a price from any listed shop, else empty; with none chosen, PriceFrom decides.
        /// </summary>
        private string CalculatePrice()
        {
            if (!ReceivingMethodNotSelected)
            {
                if (Product.Stock?.Qty > 0)
                {
                    // A missing price value falls back to 1 before formatting.
                    return $"{Product.Price?.Value ?? 1:C2}";
                }
                
                if (Product.Stock?.PriceFrom != null)
                {
                    return $"от {Product.Stock?.PriceFrom:C2}";
                }
                
                // Without listed shops the price text is empty, which hides it.
                return (Product.Stock?.Shops?.Any() ?? false) is false ? "" : $"от {Product.Price?.Value:C2}";
            }

            if (Product.Stock?.PriceFrom == null)
            {
                // No PriceFrom means one exact price, again defaulting to 1.
                return $"{Product?.Price?.Value ?? 1:C2}";
            }
            
            // With exactly two shops the PriceFrom value is shown without the from prefix.
            if (Product.Stock?.Shops?.Count == 2)
            {
                return $"{Product.Stock?.PriceFrom:C2}";
            }
            
            return $"от {Product.Stock?.PriceFrom:C2}";
        }
    }
}
