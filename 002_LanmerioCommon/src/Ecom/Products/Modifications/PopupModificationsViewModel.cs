/*
 * Backs a pop-up product card where the user picks modification values and changes how much of the
 * product is in the cart. The constructor seeds the in-cart quantity from the cart's items and
 * builds one item view model per product modification. Start then keeps that quantity in sync
 * through the cart's ItemCountChanged event and CartChanged stream. Add and remove buttons run
 * cart calls fire-and-forget, and a three-second timer hides the quantity bar after a decrement.
 * WriteSelected records one chosen value per modification code, which gates the add-to-cart
 * highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Managers.Dialogs;
using Lanmerio.Common.Profile;

namespace Lanmerio.Common.Ecom.Products.Modifications;

public class PopupModificationsViewModel : ScreenViewModel, IModificationsViewModel, IYandexMetricaScreenViewModel
{
    private readonly Product _product;
    private readonly IEcomContext _ecomContext;
    private readonly ICurrentStoreSelectDialog _currentStoreSelectDialog;
    private readonly Cart.Cart _cart;
    private readonly IEcomImageLinkProvider _ecomImageLinkProvider;

    /// <summary>
    /// Keyed by modification code, so picking a new value for the same code replaces the earlier
    /// pick instead of adding a second entry.
    /// </summary>
    private readonly IDictionary<string, SelectedModification> _selectedModifications =
        new Dictionary<string, SelectedModification>();

    private readonly CheckProductUseCase _checkUseCase;
    private readonly Subject<AttributedText> _showTooltip = new();

    private CancellationTokenSource? _changeQtyTimerToken;
    private bool _isQtyCartVisible;

    private double _itemsInCartCount;

    private bool _isWarningVisible;

    private FavoritesButtonViewModel _favoritesButtonViewModel;

    public class Parameter
    {
        public Parameter(Product product)
        {
            Product = product;
        }

        public Product Product { get; }
    }

    public PopupModificationsViewModel(
        Parameter parameter,
        IEcomContext ecomContext,
        ICurrentStoreSelectDialog currentStoreSelectDialog,
        Cart.Cart cart,
        IEcomImageLinkProvider ecomImageLinkProvider,
        Func<ProductModification, ICollection<IDisposable>, ProductModificationItemViewModel> viewModelFactory,
        Func<Product, FavoritesButtonViewModel> favoritesButtonViewModelFactory,
        CheckProductUseCase checkUseCase)
    {
        _product = parameter.Product;
        _ecomContext = ecomContext;
        _currentStoreSelectDialog = currentStoreSelectDialog;
        _cart = cart;
        _ecomImageLinkProvider = ecomImageLinkProvider;
        _checkUseCase = checkUseCase;

        // For a product with modifications, each chosen variant can be its own cart line with the
        // same Id, so the lines are summed. Without modifications only the first matching line is
        // read.
        var itemInCartCount = 0.0;
        if (!_product.Modifications.Any())
        {
            var productOffer =
                _cart.Items.FirstOrDefault(i => i.Id == _product.Id);
            itemInCartCount = productOffer?.Qty ?? 0;
        }
        else
        {
            itemInCartCount = _cart.Items
                .Where(i => i.Id == _product.Id)
                .Sum(c => c.Qty);
        }

        ItemsInCartCount = itemInCartCount;
        // CloseDisposable is handed to each item view model so their subscriptions end when this
        // screen closes.
        Modifications.ReplaceRange(_product.Modifications
            .Select(x => viewModelFactory.Invoke(x, CloseDisposable))
            .ToArray());

        FavoritesButtonViewModel = favoritesButtonViewModelFactory.Invoke(_product);
    }

    public string BackButtonText => "Свернуть";

    public string WarningMessage => "Выберите цвет и укажите размер для добавления в корзину!";

    public string CartButtonText => ItemsInCartCount > 0
        ? $"В корзине {ProductsConverter.FromProductToQty(ItemsInCartCount, _product?.Price?.UnitType ?? default, true, true)}"
        : "В корзину";

    public string ToCartText => "В корзину";

    public string ProductName => _product?.Title ?? string.Empty;

    public string ProductPrice => $"{(_product?.Price?.Value ?? 0):C2}";

    public string ProductQty => GenerateQty(_product?.Stock?.Qty ?? 0);

    public string PerUnitAlias => $"{(_product?.Price?.UnitType ?? default).ToPerUnitString()}.";

    public bool ProductInStock => _product.InStock;

    public bool IsPerUnitAliasShown =>
        _product?.Price is not null && _product.Price.UnitType != ProductUnitType.Unit;

    public string PreviewPath =>
        _ecomImageLinkProvider.BuildLink(_product?.Image?.Id ?? _product?.Media?.FirstOrDefault())
        ?? string.Empty;

    public string QtyCartText => GenerateQty(ItemsInCartCount);

    public bool IsQtyCartVisible
    {
        get => _isQtyCartVisible;
        private set => Set(ref _isQtyCartVisible, value);
    }

    private double ItemsInCartCount
    {
        get => _itemsInCartCount;
        set
        {
            // Dependent properties are re-raised only when the stored value actually changes.
            if (Set(ref _itemsInCartCount, value))
            {
                RaisePropertyChanged(nameof(CartButtonText));
                RaisePropertyChanged(nameof(QtyCartText));
                RaisePropertyChanged(nameof(CanAddToCart));
                RaisePropertyChanged(nameof(IsAddToCartButtonHighlighted));
                RaisePropertyChanged(nameof(CanRemove));
                RaisePropertyChanged(nameof(TotalPrice));
                RaisePropertyChanged(nameof(ProductOffer));
                RaisePropertyChanged(nameof(ItemsInCartCount));
            }
        }
    }

    /// <summary>
    /// A missing Stock makes both lifted comparisons false, so nothing can be added. Example: stock
    /// 5 and 5 in cart gives false.
    /// </summary>
    public bool CanAddToCart => _product?.Stock?.Qty > 0 && _product?.Stock?.Qty > ItemsInCartCount;

    public bool CanRemove => ItemsInCartCount > 0;

    public bool IsWarningVisible
    {
        get => _isWarningVisible;
        private set => Set(ref _isWarningVisible, value);
    }

    public ObservableRangeCollection<ProductModificationItemViewModel> Modifications { get; } = new();

    IReadOnlyList<IModificationItemViewModel> IModificationsViewModel.Modifications => Modifications;

    public IObservable<AttributedText> ShowTooltipCommand => _showTooltip;
    public string TotalPrice => CalculateTotalPrice(ItemsInCartCount).ToString("C2");

    public AttributedText NoMoreGoods => new("Товар закончился!");

    public FavoritesButtonViewModel FavoritesButtonViewModel
    {
        get => _favoritesButtonViewModel;
        private set => Set(ref _favoritesButtonViewModel, value);
    }

    /// <summary>
    /// Also needs IsAllModificationsSelected, which is true for a product with no modifications
    /// because 0 equals 0.
    /// </summary>
    public bool IsAddToCartButtonHighlighted =>
        CanAddToCart &&
        IsAllModificationsSelected;

    public override async Task Start()
    {
        await base.Start();

        // Every subscription goes into CloseDisposable, so none of them outlives the screen.
        Observable.FromEvent<Action<ProductOffer>, ProductOffer>(
                h => _cart.ItemCountChanged += h,
                h => _cart.ItemCountChanged -= h)
            .Subscribe(OnItemCountChanged)
            .AddTo(CloseDisposable);
        // StartWith runs OnCartChanged once at start, so the count is reset to zero if the product
        // already left the cart.
        _cart.CartChanged
            .StartWith(_cart.Items)
            .Subscribe(_ => OnCartChanged())
            .AddTo(CloseDisposable);
        // Each time the quantity bar hides, a null is pushed to clear any tooltip.
        this
            .OnPropertyChanges(x => x.IsQtyCartVisible)
            .Where(x => !x)
            .Subscribe(_ => { _showTooltip.OnNext(null); })
            .AddTo(CloseDisposable);
    }

    public void AddOneItemToCart()
    {
        AddOneItemToCartAsync().SafeFireAndForget();
    }

    public void RemoveOneItemFromCart()
    {
        RemoveOneItemFromCartAsync().SafeFireAndForget();
    }

    private double CalculateTotalPrice(double itemsInCartCount)
    {
        if (_product?.Price is null)
        {
            return 0;
        }

        var productPrice = _product.Price;

        // A Gram_100 price is multiplied by ten before the count is applied. Example: count 0.5
        // and price 200 gives 0.5 * 2000 = 1000.
        return itemsInCartCount * (productPrice.UnitType == ProductUnitType.Gram_100
            ? productPrice.Value * 10
            : productPrice.Value);
    }

    private async Task AddOneItemToCartAsync()
    {
        // The offer is built from the current count and the selected values. Its Qty is then
        // overwritten, so AddItem receives only one basket step and not the total.
        var offer = ProductOffer;
        offer.Qty = _product.BasketStep;
        await _cart.AddItem(offer);
    }

    private async Task RemoveOneItemFromCartAsync()
    {
        // Only the first cart line with this product Id is looked at, even when several
        // modification variants are in the cart.
        var productOffer = _cart.Items.FirstOrDefault(i => i.Id == _product.Id);
        if (productOffer is not null)
        {
            // When more than one step remains, only one step is taken off and the bar is shown.
            // Otherwise the whole line is removed and the count is set to zero directly.
            if (productOffer.Qty > productOffer.BasketStep)
            {
                OnChangeQtySetVisible();
                await _cart.DecrementItemQty(productOffer, _product.BasketStep);
            }
            else
            {
                IsQtyCartVisible = false;
                await _cart.RemoveItem(productOffer);
                ItemsInCartCount = 0;
            }
        }
    }

    public void WriteSelected(IModificationItemViewModel vmMod, ModificationValueViewModel vmVal)
    {
        var mod = vmMod.Modification;
        var value = vmVal.Value;
        // A null value is ignored, so the previous selection for that code stays in place.
        if (value is null)
        {
            return;
        }

        if (_selectedModifications.ContainsKey(mod.Code))
        {
            _selectedModifications.Remove(mod.Code);
        }

        var opt = new SelectedModification(mod.Code, mod.Name, value);
        _selectedModifications.Add(mod.Code, opt);

        RaisePropertyChanged(nameof(IsAddToCartButtonHighlighted));

        // The warning is only ever hidden here. Nothing in this method makes it visible.
        if (IsAllModificationsSelected)
        {
            IsWarningVisible = false;
        }
    }

    private void OnChangeQtySetVisible()
    {
        IsQtyCartVisible = true;

        // Cancelling the previous token makes sure only the latest timer hides the bar. Example:
        // taps at 0 s and 1 s hide it at 4 s, not 3 s.
        _changeQtyTimerToken?.Cancel();
        _changeQtyTimerToken = new CancellationTokenSource();
        OnChangeQtySetVisibleAsync(_changeQtyTimerToken.Token).SafeFireAndForget();
    }

    private async Task OnChangeQtySetVisibleAsync(CancellationToken token)
    {
        // The delay itself ignores the token, so a cancelled timer still waits the full three
        // seconds and then returns without hiding.
        await Task.Delay(3000);
        if (token.IsCancellationRequested)
        {
            return;
        }

        IsQtyCartVisible = false;
    }

    /// <summary>
    /// Recomputed on every read from the current count and a fresh list of the selected values.
    /// </summary>
    private ProductOffer ProductOffer =>
        _product.CreateOffer(ItemsInCartCount, _selectedModifications.Select(c => c.Value).ToList());

    private string GenerateQty(double count)
    {
        return ProductsConverter.FromProductToQty(count, _product?.Price?.UnitType ?? default, true, true);
    }

    /// <summary>
    /// Compares counts only, so it relies on the dictionary holding at most one entry per
    /// modification code.
    /// </summary>
    private bool IsAllModificationsSelected => _selectedModifications.Count == Modifications.Count;
    public string ScreenNameForBaseEvents => "";

    /// <summary>
    /// The screen name is the prefix "Item_" followed by the product title.
    /// </summary>
    string IYandexMetricaScreenViewModel.ScreenName => "Item_" + this._product.Title;


    private void OnItemCountChanged(ProductOffer productOffer)
    {
        // Events for other products are ignored. Offers with selected modifications are totalled
        // over all lines with the same Id, while plain offers report their own Qty.
        if (productOffer.Id == _product.Id)
        {
            ItemsInCartCount = productOffer.SelectedModifications.Any()
                ? _cart.Items
                    .Where(c => c.Id == productOffer.Id)
                    .Sum(c => c.Qty)
                : productOffer.Qty;

            // Raised again explicitly because the ItemsInCartCount setter stays silent when the
            // value is unchanged.
            RefreshCartButtons();
        }
    }

    private void RefreshCartButtons()
    {
        RaisePropertyChanged(nameof(QtyCartText));
        RaisePropertyChanged(nameof(CartButtonText));
    }

    private void OnCartChanged()
    {
        var productOffer = _cart.Items.FirstOrDefault(i => i.Id == _product.Id);

        // Only the case where the product has left the cart is handled here. Other quantity
        // changes arrive through OnItemCountChanged.
        if (productOffer == null)
        {
            ItemsInCartCount = 0;
            RefreshCartButtons();
        }
    }
}
