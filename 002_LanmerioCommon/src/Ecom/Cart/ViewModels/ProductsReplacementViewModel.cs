/*
 * Shows cart offers that need replacing, each paired with suggested products. The user can delete
 * an offer or open its suggestions as a product list. Start ties two subscriptions to
 * CloseDisposable before Load fills Items from the Parameter, so both subscriptions end when the
 * screen closes. Rows are built through the injected factories, and product items also register
 * their disposables on CloseDisposable. Whenever the cart changes and no unavailable items remain,
 * GoBackCommand fires to leave the screen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Linq;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Ecom.Cart.ViewModels;

public class ProductsReplacementViewModel : ScreenViewModel
{
    private readonly Cart ecomCart;
    private readonly IInfoMessageService _messageService;
    private readonly Func<ProductOffer, IReadOnlyList<ProductItemViewModel>, ProductReplacementItemViewModel> _replacementFactory;
    private readonly Func<Product, ICollection<IDisposable>, ProductItemViewModel> _productFactory;
    private readonly Parameter _parameter;

    public string Title => "Замена товаров";

    /// <summary>
    /// Holds the text of Items.Count, kept in sync by a subscription made in Start. It reads "0"
    /// before any item is loaded.
    /// </summary>
    private string _itemCount = "0";

    public string ItemCount
    {
        get => _itemCount;
        private set
        {
            if (string.Equals(_itemCount, value, StringComparison.Ordinal)) return;

            _itemCount = value;
            RaisePropertyChanged();
        }
    }
    private string _errorTitle = string.Empty;

    public string ErrorTitle
    {
        get => _errorTitle;
        private set
        {
            if (string.Equals(_errorTitle, value, StringComparison.Ordinal)) return;

            _errorTitle = value;
            RaisePropertyChanged();
        }
    }

    private string _errorMessage = string.Empty;

    public string ErrorMessage
    {
        get => _errorMessage;
        private set
        {
            if (string.Equals(_errorMessage, value, StringComparison.Ordinal)) return;

            _errorMessage = value;
            RaisePropertyChanged();
        }
    }

    public string ErrorButtonText => "Повторить";

    private VisualState _state = VisualState.Default;

    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value) return;

            _state = value;
            RaisePropertyChanged();
        }
    }

    public ObservableRangeCollection<ProductReplacementItemViewModel> Items { get; }

    public UICommand GoBackCommand { get; } = new UICommand();
    public UICommand<StaticProductListViewModel.Parameter> NavigateToListCommand { get; } = new UICommand<StaticProductListViewModel.Parameter>();

    public ProductsReplacementViewModel(
        Parameter parameter,
        Cart ecomCart,
        Func<ProductOffer, IReadOnlyList<ProductItemViewModel>, ProductReplacementItemViewModel> replacementFactory,
        Func<Product, ICollection<IDisposable>, ProductItemViewModel> productFactory,
        IInfoMessageService messageService)
    {
        _parameter = parameter;
        this.ecomCart = ecomCart;
        _replacementFactory = replacementFactory;
        _productFactory = productFactory;
        _messageService = messageService;
        Items = new ObservableRangeCollection<ProductReplacementItemViewModel>();
    }
    /// <summary>
    /// Base Start runs first. The count subscription is made before Load, so items added by Load
    /// already update ItemCount; for example, three replacements give "3".
    /// </summary>
    public override async Task Start()
    {
        await base.Start();

        ecomCart.CartChanged.Subscribe(OnCartChanged).AddTo(CloseDisposable);
        Items.CollectionChangedAsObservable()
            .Select(x => Items.Count.ToString())
            .Subscribe(count => ItemCount = count)
            .AddTo(CloseDisposable);

        Load();
    }

    /// <summary>
    /// Appends to Items without clearing; Retry clears them first, so entries do not repeat.
    /// </summary>
    private void Load()
    {
        foreach (var data in _parameter.Replacements)
        {
            // Each suggested Product becomes a ProductItemViewModel. Passing CloseDisposable ties
            // that item's subscriptions to this screen's lifetime, and ToArray builds the items
            // now rather than on each enumeration.
            var products = data.Replacements.Select(x => _productFactory(x, CloseDisposable)).ToArray();
            var item = _replacementFactory(data.Offer, products);
            Items.Add(item);
        }
    }

    public async Task Delete(ProductReplacementItemViewModel item)
    {
        // Matches the row to an unavailable cart item by Id. The row is removed only after the
        // cart confirms the removal; a missing match or a failed result both end in the error
        // snackbar.
        var unavailable = ecomCart.ItemsUnavailable.FirstOrDefault(x => x.Id == item.Id);
        if (unavailable != null)
        {
            var result = await ecomCart.RemoveUnavailableItem(unavailable);
            if (result.IsSuccess)
            {
                Items.Remove(item);
                return;
            }
        }

        _messageService.ShowSnackbar("Упс, произошла ошибка. Попробуйте позже", SnackbarImage.Error, 0);
    }

    public void ShowRecommended(ProductReplacementItemViewModel item)
    {
        // Opens a static list of the row's suggested products, unwrapping each item view model
        // back to its Product.
        var products = item.Recommendations.Select(x => x.Product);
        var parameter = new StaticProductListViewModel.Parameter("Замена товаров", products, StaticProductListViewModel.CameFrom.RocketRetail);
        NavigateToListCommand.Trigger(parameter);
    }

    /// <summary>
    /// Clears the current items and calls Load again.
    /// </summary>
    public void Retry()
    {
        Items.Clear();
        Load();
    }

    /// <summary>
    /// The changed offer list passed in is ignored; only the cart's unavailable items decide
    /// whether the screen closes.
    /// </summary>
    private void OnCartChanged(IReadOnlyList<ProductOffer> obj)
    {
        if (!ecomCart.ItemsUnavailable.Any())
        {
            GoBackCommand.Trigger();
        }
    }

    /// <summary>
    /// One cart offer together with the products suggested to replace it; Load turns each of these
    /// into one row.
    /// </summary>
    public class ReplacementData
    {
        public ProductOffer Offer { get; }

        public Product[] Replacements { get; }

        public ReplacementData(ProductOffer offer, Product[] replacements)
        {
            Offer = offer;
            Replacements = replacements;
        }
    }

    /// <summary>
    /// Input for the screen. Load walks Replacements in the collection's order and adds one row per
    /// entry.
    /// </summary>
    public class Parameter
    {
        public IReadOnlyCollection<ReplacementData> Replacements { get; }

        public Parameter(IReadOnlyCollection<ReplacementData> replacements)
        {
            Replacements = replacements;
        }
    }
}
