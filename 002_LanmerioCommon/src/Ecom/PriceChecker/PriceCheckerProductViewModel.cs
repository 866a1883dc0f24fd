/*
 * Shows one looked-up product. The constructor takes the Product from its Parameter and formats
 * the title, prices, sale end date, unit caption and loyalty flag once into notifying properties.
 * The cashback and discount properties instead read Product live on each access and raise no
 * change events. OnFeedbackClicked fires NavigateToFeedback with a feedback parameter set for the
 * price checker case.
 */
using System;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.DynamicFeedback;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;


namespace Lanmerio.Common.Ecom.PriceChecker;

public class PriceCheckerProductViewModel : ScreenViewModel
{
    public class Parameter
    {
        /// <summary>
        /// Public field set by the constructor; the view model keeps the whole Parameter and reads
        /// Product through it.
        /// </summary>
        public Product Product;

        public Parameter(Product product)
        {
            Product = product;
        }
    }

    private readonly Parameter _parameter;
    
    private UICommand<DynamicFeedbackViewModel.Parameter, DynamicFeedbackViewModel.Parameter> _navigateToFeedback = new(x => x);

    public string MoreButtonText = "Подробнее";

    public PriceCheckerProductViewModel(Parameter parameter)
    {
        _parameter = parameter;
        Title = _parameter.Product.Title ?? "";
        var  product = _parameter.Product;
        // Missing prices become 0.0, so a product without OldPrice still gets OldPrice text of
        // 0.00; HasDiscount tells whether a real old price exists.
        var price = _parameter.Product.Price?.Value ?? 0.0;
        var oldPrice = _parameter.Product.OldPrice?.Value ?? 0.0;
        // C2 adds the current culture's currency symbol and F2 does not: Price 129.9 becomes a
        // two-decimal amount with that symbol, while OldPrice 149.5 becomes just 149.50, with the
        // culture's decimal separator.
        Price = $"{price:C2}";
        OldPrice = $"{oldPrice:F2}";
        // Filled only for in-stock products with a discount: an EndDate of 5 March gives "до
        // 05.03"; otherwise the text is empty.
        SaleUntilText = product.InStock && product.Discount != null ?  $"до {product.Discount.EndDate:dd.MM}" : String.Empty;
        // Called from the constructor, so a unit type outside the three mapped cases throws
        // NotSupportedException and construction fails. Out-of-stock products skip the call and
        // get empty text.
        UnitTypeText = product.InStock ? FromProductToUnitType(product): String.Empty;
        // False both when there is no discount and when the discount is not a loyalty-program one.
        IsDiscountCardText = product.Discount?.IsLoyaltyProgramDiscount ?? false;
    }

    public UICommand<DynamicFeedbackViewModel.Parameter, DynamicFeedbackViewModel.Parameter> NavigateToFeedback
    {
        get => _navigateToFeedback;
        set
        {
            if(Equals(_navigateToFeedback, value))
                return;
            _navigateToFeedback = value;
            RaisePropertyChanged(nameof(NavigateToFeedback));
        }
    }

    public void OnFeedbackClicked()
    {
        NavigateToFeedback.Trigger(new(FeedbackState.WithTopicAndCategory, ForCase.PriceChecker));
    }
    
    /// <summary>
    /// Unit-priced goods and products with no Price yield empty text; weight-priced goods get a
    /// per-kilogram or per-100-gram caption.
    /// </summary>
    public string FromProductToUnitType(Product product)
    {
        if (product.Price == null) return "";

        return product.Price.UnitType switch
        {
            ProductUnitType.Unit => "",
            ProductUnitType.Kilogram_1 => "цена за 1 кг",
            ProductUnitType.Gram_100 => "цена за 100 г",
            _ => throw new NotSupportedException()
        };
    }

    public Product Product => _parameter.Product;

    public string Title
    {
        get => _title;
        private set
        {
            if(String.Equals(_title, value, StringComparison.Ordinal))
                return;
            _title = value;
            RaisePropertyChanged(nameof(Title));
        }
    }

    public bool HasCashback => Product.Cashback != null;
    
    private bool _isDiscountCardText;
    
    public bool IsDiscountCardText 
    { 
        get => _isDiscountCardText;
        private set 
        {
            if(_isDiscountCardText == value)
                return;
            _isDiscountCardText = value;
            RaisePropertyChanged(nameof(IsDiscountCardText));
        }
    }

    /// <summary>
    /// A Cashback.Amount of 5 gives "5%"; without cashback the text is just "%", and HasCashback
    /// tells the two apart.
    /// </summary>
    public string CashbackAmount => (Product.Cashback?.Amount.ToString() ?? string.Empty) + "%";

    /// <summary>
    /// Needs both an active sale and an OldPrice; a Discount object alone does not count.
    /// </summary>
    public bool HasDiscount => Product.IsSaleActive && Product.OldPrice != null;

    public string DiscountValue
    {
        get
        {
            if (Product.Discount is null) return string.Empty;
            // A ValueInPercent of 15 gives "-15"; no percent sign is appended here.
            return $"-{Product.Discount.ValueInPercent}";
        }
    }

    public string Price
    {
        get => _price;
        private set
        {
            if(String.Equals(_price, value, StringComparison.Ordinal))
                return;
            _price = value;
            RaisePropertyChanged(nameof(Price));
        }
    }

    public string UnitTypeText
    {
        get => _unitType;
        private set
        {
            if(String.Equals(_unitType, value, StringComparison.Ordinal))
                return;
            _unitType = value;
            RaisePropertyChanged(nameof(UnitTypeText));
        }
    }

    public string OldPrice
    {
        get => _oldPrice;
        private set
        {
            if(String.Equals(_oldPrice, value, StringComparison.Ordinal))
                return;
            _oldPrice = value;
            RaisePropertyChanged(nameof(OldPrice));
        }
    }

    public string SaleUntilText
    {
        get => _saleUntilText;
        private set
        {
            if(String.Equals(_saleUntilText, value, StringComparison.Ordinal))
                return;
            _saleUntilText = value;
            RaisePropertyChanged(nameof(SaleUntilText));
        }
    }

    public string FeedbackButtonTitle => "Сообщить о неточности";
    
    public string DiscountLanmerioCardText => "по карте Ромашка";
    
    /// <summary>
    /// Backing fields start empty, so the getters return "" until the constructor assigns them.
    /// </summary>
    private string _price = "";
    private string _unitType = "";
    private string _title = "";
    private string _oldPrice = "";
    private string _saleUntilText = string.Empty;

    public void OnMoreButtonClicked()
    {
    }
}
