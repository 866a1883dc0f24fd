/*
 * Turns a LoyaltyProduct into display strings and flags for one list item: price in rubles, unit
 * price, and signed points, express points and stamps, each with a flag for whether it shows.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom;



namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class LoyaltyProductViewModel: BaseItemViewModel
    {
        private readonly LoyaltyProduct _loyaltyProduct;
        private readonly IEcomImageLinkProvider _ecomImageLinkProvider;
        private readonly bool _shouldShowStamps;

        public LoyaltyProductViewModel(LoyaltyProduct loyaltyProduct, bool showStamps, IEcomImageLinkProvider ecomImageLinkProvider)
        {
            _loyaltyProduct = loyaltyProduct;
            _ecomImageLinkProvider = ecomImageLinkProvider;
            _shouldShowStamps = showStamps;
        }

        public string Code => _loyaltyProduct.Code ?? "";

        public string Name => _loyaltyProduct.Name ?? "Имя товара";

        public string Price => $"{_loyaltyProduct.Price:N2} ₽";

        public bool HasImage => _loyaltyProduct.Image != 0;
        
        /// <summary>
        /// The link is built by the image link provider from the image id, and a null link becomes
        /// an empty string. HasImage treats id 0 as no image.
        /// </summary>
        public string ImageUrl => _ecomImageLinkProvider.BuildLink(_loyaltyProduct.Image) ?? "";

        public string UnitPriceAndQuantity
        {
            get
            {
                var quantity = _loyaltyProduct.Quantity;
                var price = _loyaltyProduct.Price / _loyaltyProduct.Quantity;
                // The unit price is the total price divided by quantity. For example, price 300
                // and quantity 2 give "150.00 ₽/шт · 2 шт", with separators from the current
                // culture.
                return $"{price:N2} ₽/шт · {quantity} шт";
            }
        }
        public bool HasPoints => _loyaltyProduct.Points != 0;

        /// <summary>
        /// Positive values get an explicit plus sign and two decimals. Negative values already
        /// carry a minus from N2, and zero shows with no sign.
        /// </summary>
        public string Points => _loyaltyProduct.Points > 0 
            ? $"+{_loyaltyProduct.Points:N2}" 
            : $"{_loyaltyProduct.Points:N2}";
        
        public bool HasExpressPoints => _loyaltyProduct.ExpressPoints != 0;

        public string ExpressPoints => _loyaltyProduct.ExpressPoints > 0 
            ? $"+{_loyaltyProduct.ExpressPoints:N2}" 
            : $"{_loyaltyProduct.ExpressPoints:N2}";

        public bool HasStamps => _shouldShowStamps && _loyaltyProduct.Stamps != 0;

        /// <summary>
        /// Stamps are cast to int, which truncates toward zero, so 2.7 shows as +2 and -1.5 as -1.
        /// </summary>
        public string Stamps => _loyaltyProduct.Stamps > 0 
            ? $"+{(int)_loyaltyProduct.Stamps}" 
            : $"{(int)_loyaltyProduct.Stamps}";

        public bool NegativeStamps => _loyaltyProduct.Stamps < 0;

        public bool NegativePoints => _loyaltyProduct.Points < 0;

        public bool NegativeExpressPoints => _loyaltyProduct.ExpressPoints < 0;
    }
}
