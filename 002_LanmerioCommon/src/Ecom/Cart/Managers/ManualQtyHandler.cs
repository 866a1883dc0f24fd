/*
 * Rewrites what a user types into a quantity field, a number followed by the unit alias, into a
 * corrected display string. It also converts the final text into a quantity snapped to the
 * product's basket step. The three overload groups differ only in where the previous text comes
 * from: a cart item, a raw string or a product item. Unit products keep digits only and are capped
 * at stock. Weight products keep a single dot and go to OnInput when the text did not shrink, or
 * to OnClear when it did. Comparing the new length with the previous text is how a deletion is
 * detected.
 */
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Lanmerio.Common.Ecom.Cart.Managers
{
    public class ManualQtyHandler
    {
        private const char Space = ' ';
        private const char Zero = '0';
        private const char Dot = '.';
        private const char Comma = ',';

        /// <summary>
        /// Called with the whole new field text. The cart item's ManualInputQty is taken as the
        /// text before this edit.
        /// </summary>
        public string OnQtyEnteredManually(ProductOffer productOffer, CartItemViewModel cartItemViewModel, string newQtyWithAlias)
        {
            if (productOffer.UnitType == ProductUnitType.Unit)
            {
                return UnitInput(cartItemViewModel, productOffer, newQtyWithAlias);
            }

            return WeightInput(cartItemViewModel, productOffer, newQtyWithAlias);
        }

        /// <summary>
        /// Parses the stored text: digits only for unit products, digits and one dot for weight
        /// products. Empty text counts as 0. The value is then snapped to the basket step, for
        /// example 1.0 with step 0.3 becomes 1.2.
        /// </summary>
        public double NormalizeQtyIfNeeded(CartItemViewModel cartItemViewModel, ProductOffer productOffer)
        {
            var newQtyString = CleanInputQtyString(cartItemViewModel.ManualInputQty, productOffer.UnitType != ProductUnitType.Unit);
            var newQty = string.IsNullOrEmpty(newQtyString) ? 0 : Convert.ToDouble(newQtyString, CultureInfo.InvariantCulture);

            return NormalizeRound(productOffer, newQty);
        }

        private string UnitInput(CartItemViewModel cartItemViewModel, ProductOffer productOffer, string newQtyWithAlias)
        {
            var qtyWithoutAlias = CleanInputQtyString(newQtyWithAlias);
            // A shorter text means a deletion, and one more digit is dropped so backspacing into
            // the alias still removes a digit. For example, "12 " after the previous "12 " plus
            // alias is cleaned to "12" and becomes "1".
            if (newQtyWithAlias.Length < cartItemViewModel.ManualInputQty.Length)
            {
                qtyWithoutAlias =
                    string.IsNullOrEmpty(qtyWithoutAlias) ? string.Empty : qtyWithoutAlias.Remove(qtyWithoutAlias.Length - 1);
            }

            var newQty = string.IsNullOrEmpty(qtyWithoutAlias) ? 0 : Convert.ToDouble(qtyWithoutAlias, CultureInfo.InvariantCulture);
            // Typed values above LastKnownStock are capped to it. The number is rebuilt from a
            // double, so leading zeros vanish.
            if (newQty > productOffer.LastKnownStock)
            {
                newQty = productOffer.LastKnownStock;
            }

            return newQty + " " + productOffer.UnitType.QuantityAlias();
        }

        private string WeightInput(CartItemViewModel cartItemViewModel, ProductOffer productOffer, string newQtyWithAlias)
        {
            // Dots are kept here, unlike unit input. Equal or greater length is treated as typing.
            var newQtyString = CleanInputQtyString(newQtyWithAlias, true);
            return newQtyWithAlias.Length >= cartItemViewModel.ManualInputQty.Length
                ? OnInput(productOffer, newQtyString)
                : OnClear(productOffer, newQtyString, newQtyWithAlias);
        }

        /// <summary>
        /// Same flow as the cart-item overload, with the previous text passed in directly.
        /// </summary>
        public string OnQtyEnteredManually(ProductOffer productOffer, string manualInputQty, string newQtyWithAlias)
        {
            if (productOffer.UnitType == ProductUnitType.Unit)
            {
                return UnitInput(manualInputQty, productOffer, newQtyWithAlias);
            }

            return WeightInput(manualInputQty, productOffer, newQtyWithAlias);
        }

        public double NormalizeQtyIfNeeded(string manualInputQty, ProductOffer productOffer)
        {
            var newQtyString = CleanInputQtyString(manualInputQty, productOffer.UnitType != ProductUnitType.Unit);
            var newQty = string.IsNullOrEmpty(newQtyString) ? 0 : Convert.ToDouble(newQtyString, CultureInfo.InvariantCulture);

            return NormalizeRound(productOffer, newQty);
        }

        private string UnitInput(string manualInputQty, ProductOffer productOffer, string newQtyWithAlias)
        {
            var qtyWithoutAlias = CleanInputQtyString(newQtyWithAlias);
            if (newQtyWithAlias.Length < manualInputQty.Length)
            {
                qtyWithoutAlias =
                    string.IsNullOrEmpty(qtyWithoutAlias) ? string.Empty : qtyWithoutAlias.Remove(qtyWithoutAlias.Length - 1);
            }

            var newQty = string.IsNullOrEmpty(qtyWithoutAlias) ? 0 : Convert.ToDouble(qtyWithoutAlias, CultureInfo.InvariantCulture);
            if (newQty > productOffer.LastKnownStock)
            {
                newQty = productOffer.LastKnownStock;
            }

            return newQty + " " + productOffer.UnitType.QuantityAlias();
        }

        private string WeightInput(string manualInputQty, ProductOffer productOffer, string newQtyWithAlias)
        {
            var newQtyString = CleanInputQtyString(newQtyWithAlias, exceptSeparatorChar: true);
            return newQtyWithAlias.Length >= manualInputQty.Length
                ? OnInput(productOffer, newQtyString)
                : OnClear(productOffer, newQtyString, newQtyWithAlias);
        }

        /// <summary>
        /// Same flow again, reading the previous text from a product item view model.
        /// </summary>
        public string OnQtyEnteredManually(ProductOffer productOffer, ProductItemViewModel cartItemViewModel, string newQtyWithAlias)
        {
            if (productOffer.UnitType == ProductUnitType.Unit)
            {
                return UnitInput(cartItemViewModel, productOffer, newQtyWithAlias);
            }

            return WeightInput(cartItemViewModel, productOffer, newQtyWithAlias);
        }

        public double NormalizeQtyIfNeeded(ProductItemViewModel cartItemViewModel, ProductOffer productOffer)
        {
            var newQtyString = CleanInputQtyString(cartItemViewModel.ManualInputQty, productOffer.UnitType != ProductUnitType.Unit);
            var newQty = string.IsNullOrEmpty(newQtyString) ? 0 : Convert.ToDouble(newQtyString, CultureInfo.InvariantCulture);

            return NormalizeRound(productOffer, newQty);
        }

        private string UnitInput(ProductItemViewModel cartItemViewModel, ProductOffer productOffer, string newQtyWithAlias)
        {
            var qtyWithoutAlias = CleanInputQtyString(newQtyWithAlias);
            if (newQtyWithAlias.Length < cartItemViewModel.ManualInputQty.Length)
            {
                qtyWithoutAlias =
                    string.IsNullOrEmpty(qtyWithoutAlias) ? string.Empty : qtyWithoutAlias.Remove(qtyWithoutAlias.Length - 1);
            }

            var newQty = string.IsNullOrEmpty(qtyWithoutAlias) ? 0 : Convert.ToDouble(qtyWithoutAlias, CultureInfo.InvariantCulture);
            if (newQty > productOffer.LastKnownStock)
            {
                newQty = productOffer.LastKnownStock;
            }

            return newQty + " " + productOffer.UnitType.QuantityAlias();
        }

        private string WeightInput(ProductItemViewModel cartItemViewModel, ProductOffer productOffer, string newQtyWithAlias)
        {
            var newQtyString = CleanInputQtyString(newQtyWithAlias, exceptSeparatorChar: true);
            return newQtyWithAlias.Length >= cartItemViewModel.ManualInputQty.Length
                ? OnInput(productOffer, newQtyString)
                : OnClear(productOffer, newQtyString, newQtyWithAlias);
        }

        /// <summary>
        /// No stock cap or rounding is applied while deleting. A leading dot or an empty result
        /// gets a zero prefix, for example ".5" becomes "0.5" and "" becomes "0".
        /// </summary>
        private string OnClear(ProductOffer productOffer, string newQtyString, string newQtyWithAlias)
        {
            // If the alias is no longer intact, the user deleted into it, so the last character of
            // the number is dropped instead.
            if (!string.IsNullOrEmpty(newQtyString) && !newQtyWithAlias.Contains(productOffer.UnitType.QuantityAlias()))
            {
                newQtyString = newQtyString.Remove(newQtyString.Length - 1);
            }

            var dotInBeginning = newQtyString.FirstOrDefault() == Dot;
            if (dotInBeginning || string.IsNullOrWhiteSpace(newQtyString))
            {
                newQtyString = newQtyString.Insert(0, Zero.ToString());
            }

            return newQtyString + Space + productOffer.UnitType.QuantityAlias();
        }

        private string OnInput(ProductOffer productOffer, string newQtyString)
        {
            // A lone dot counts as 0, like empty text.
            var newQty = string.IsNullOrEmpty(newQtyString) || newQtyString == Dot.ToString() ? 0 : Convert.ToDouble(newQtyString, CultureInfo.InvariantCulture);
            if (newQty > productOffer.LastKnownStock)
            {
                newQty = productOffer.LastKnownStock;
            }

            // After cleaning there is at most one dot, so step rounding applies only when digits
            // follow the dot. Otherwise Math.Round rounds half to even. This matters after the
            // stock cap: with a stock of 2.5, typing "3" shows 2.
            var normalizedQty = DotCount(newQtyString) == 1 && CharsAfterDotCount(newQtyString) > 0
                ? NormalizeRound(productOffer, newQty)
                : Math.Round(newQty);

            // Without re-appending it, a trailing dot would be lost because the double 1 prints as
            // "1".
            var isCharDotAtTheEnd = newQtyString.LastOrDefault() == Dot;
            var charDotOptional = isCharDotAtTheEnd ? Dot.ToString() : string.Empty; // если точка в конце, то отображаем ее

            return normalizedQty + charDotOptional + Space + productOffer.UnitType.QuantityAlias();
        }

        /// <summary>
        /// Snaps the value to the nearest step, then adds one step if that dropped the whole part.
        /// For step 0.3 and value 1.0, WeightRound gives 0.9, whose whole part 0 is below 1, so the
        /// result is 1.2.
        /// </summary>
        private double NormalizeRound(ProductOffer productOffer, double newQty)
        {
            var weightRound = WeightRound(newQty, productOffer.BasketStep);
            var wholeNewQty = (int)newQty;
            return (int)weightRound < wholeNewQty
                ? weightRound + productOffer.BasketStep
                : weightRound;
        }

        private double WeightRound(double newQty, double basketStep)
        {
            var tolerantDifference = basketStep / 2.0; // точный остаток деления на BasketStep невозможен, учитывать нужено только точки близкие к середине
            // A quotient exactly halfway between two steps is floored, not rounded. For step 0.5
            // and value 1.25, the remainder 0.25 equals half the step, floor(2.5) is 2, and the
            // result is 1.0.
            var normalizedQty = Math.Abs(newQty % basketStep - tolerantDifference) <= 0.0001
                ? Math.Floor(newQty / basketStep)
                : Math.Round(newQty / basketStep);

            return basketStep * normalizedQty;
        }

        private string CleanInputQtyString(string input, bool exceptSeparatorChar = false)
        {
            // Commas become dots first, so both decimal separators survive when dots are kept.
            input = input.Replace(Comma, Dot);
            input = new Regex(!exceptSeparatorChar ? "[^0-9]" : "[^0-9.]", RegexOptions.None, TimeSpan.FromSeconds(60.0)).Replace(input, string.Empty);
            input = input.Replace(Space.ToString(), string.Empty);

            // Cuts everything from the last dot until one dot is left, for example "1.2.3" becomes
            // "1.2".
            while (DotCount(input) > 1)
            {
                var lastDotIndex = input.LastIndexOf(Dot);
                input = input.Remove(lastDotIndex); // removes patters like 0.8.8.8.8.8 but takes a lot of processing time.
            }

            return input;
        }

        private int DotCount(string input) => input.Count(x => x.Equals(Dot));

        /// <summary>
        /// Counts the characters after the first dot, so "1.25" gives 2 and text without a dot
        /// gives 0.
        /// </summary>
        private int CharsAfterDotCount(string input)
        {
            if (input.Any(x => x == Dot))
            {
                var indexOfDot = input.IndexOf(Dot);
                return input.Count() - 1 - indexOfDot;
            }

            return 0;
        }
    }
}
