/*
 * Holds the display data for one product row in the stamps withdrawal view. The constructor
 * formats both prices into strings once, and a null or empty image URL becomes an empty string.
 */
using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Ecom.Cart;

public static partial class StampsWithdrawViewModel
{
    public class StampsWithdrawProductItemViewModel
    {
        public string Title { get; private set; }

        public string ImageUrl { get; set; } = string.Empty;

        public string Price { get; set; } = string.Empty;

        public string OldPrice { get; set; } = string.Empty;

        public bool HasOldPrice => !string.IsNullOrWhiteSpace(OldPrice);

        public StampsWithdrawProductItemViewModel(string name, decimal discountPrice, decimal fullPrice, string imageUrl)
        {
            Title = name;
            // Price uses the currency format and OldPrice the plain two-decimal number format, so
            // only Price carries a currency symbol.
            Price = $"{discountPrice:C2}";
            OldPrice = $"{fullPrice:N2}";
            ImageUrl = string.IsNullOrEmpty(imageUrl)
                ? string.Empty
                : imageUrl;
        }
    }
}
