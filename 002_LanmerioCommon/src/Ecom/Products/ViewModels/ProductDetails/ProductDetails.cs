/*
 * Defines two small view models for product details. One is a warning whose visibility is toggled
 * through IsEnabled and whose text is fixed. The other is a set of sale badges built once from a
 * Product.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Ecom.Products.ViewModels.ProductDetails
{
    public class NotAllModificationsWarningViewModel : NotifyPropertyChanged
    {
        #region Private Fields

        private bool _isEnabled;

        #endregion

        #region Public Properties

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value)
                    return;

                _isEnabled = value;
                RaisePropertyChanged();
            }
        }

        public string Text => "Выберите цвет и укажите размер для добавления в корзину!";

        #endregion
    }

    public class SalesIconsViewModel : BaseItemViewModel
    {
        #region Public Properties

        public bool IsNewProductVisible { get; }
        public bool IsCashbackVisible { get; }
        public bool IsDiscountVisible { get; }
        public string NewProductText { get; }
        public string CashbackText { get; }
        public string DiscountText { get; }

        #endregion

        #region Constructor

        public SalesIconsViewModel(Product product)
        {
            IsNewProductVisible = product.IsNew;
            IsCashbackVisible = product.Cashback != null;
            // A discount badge needs both a discount and an old price.
            IsDiscountVisible = product.Discount != null && product.OldPrice != null;
            NewProductText = "новинка";
            CashbackText = product.Cashback?.Amount.ToString() + "%" ?? string.Empty;
            // When Discount is null the text is just a dash, but the discount badge is then hidden
            // by the check above.
            DiscountText = $"-{product.Discount?.ValueInPercent}";

            // With all three badges on, the new-product badge is dropped, so at most two show; a
            // new product with cashback and a discount displays only the cashback and discount
            // badges.
            if (IsNewProductVisible && IsCashbackVisible && IsDiscountVisible)
            {
                IsNewProductVisible = false;
            }
        }

        #endregion
    }
}
