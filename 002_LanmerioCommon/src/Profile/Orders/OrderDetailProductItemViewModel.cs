/*
 * Formats one product line of an order for display: its image link, chosen modifications, price,
 * unit price and quantity. Canceled or replaced lines show the initial quantity and price. Other
 * lines show current values, and a changed quantity on a line that is not a replacement appears as
 * the struck-through initial value followed by the current one.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Profile.Orders.Models;

namespace Lanmerio.Common.Profile.Orders
{
    public partial class OrderDetailProductItemViewModel : BaseItemViewModel
    {
        private readonly ProductModel _product;
        /// <summary>
        /// A clone is needed because the invariant culture's NumberFormat is read-only, and setting
        /// NumberGroupSeparator on it would throw InvalidOperationException.
        /// </summary>
        private readonly NumberFormatInfo _priceFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();

        public OrderDetailProductItemViewModel(ProductModel product,
            IEcomImageLinkProvider ecomImageLinkProvider)
        {
            _product = product;
            SelectedModifications = GetSelectedModifications(product);
            _priceFormat.NumberGroupSeparator = " ";
            var imagePreviewId = GetPreviewImageId(product);
            // A preview image from the first modification that has one takes priority over the
            // product image. When BuildLink returns null for the product image, ImagePath is
            // empty.
            ImagePath = string.IsNullOrEmpty(imagePreviewId)
                ? ecomImageLinkProvider.BuildLink(_product.ImageId) ?? string.Empty
                : ecomImageLinkProvider.BuildLink(imagePreviewId);
        }

        public string ImagePath { get; }

        public int ItemId => _product.ItemId;

        public int? DestItemId => _product.DestItemId;

        public List<ListItemModificationValueViewModel> SelectedModifications { get; }

        public bool IsReplaced => _product.DestItemId != null;

        public string NameText => _product.Name;

        public string Code => _product.Code;

        public string PriceText
        {
            get
            {
                if (!IsCanceled && !IsReplaced)
                {
                    return GetPriceText(_product.Price);
                }
                else
                {
                    return GetPriceText(_product.PriceInit);
                }
            }
        }

        public string PricePerItemText
        {
            get
            {
                if (!IsCanceled && !IsReplaced)
                {
                    return GetPricePerItemText(_product.Qty, _product.Price);
                }
                else
                {
                    return GetPricePerItemText(_product.QtyInit, _product.PriceInit);
                }
            }
        }

        public string QtyText
        {
            get
            {
                if (!IsCanceled && !IsReplaced)
                {
                    // Replacement lines skip the changed-quantity display even when QtyInit and
                    // Qty differ.
                    if (IsReplacement)
                    {
                        return GetQtyText(_product.Qty);
                    }

                    return IsQtyChanged ? GetQtyCorrectedText() : GetQtyText(_product.Qty);
                }
                else
                {
                    return GetQtyText(_product.QtyInit);
                }
            }
        }

        private bool IsReplacement => _product.SourceItemId != null;
        /// <summary>
        /// A tolerance of 0.0001 keeps floating-point noise from counting as a change: QtyInit 3
        /// with Qty 2 gives true, while 2.00001 with 2 gives false.
        /// </summary>
        private bool IsQtyChanged => System.Math.Abs(_product.QtyInit - _product.Qty) > 0.0001;

        private string GetPricePerItemText(double qty, decimal price)
        {
            // The unit price is the total price divided by the quantity: 250.00 for 2 pieces gives
            // '125.00 ₽/шт.', and 1234.5 for 1 kg gives '1 234.50 ₽/кг.'. A quantity of zero
            // throws DivideByZeroException.
            return (price / (decimal)qty).ToString("#,0.00", _priceFormat) + " ₽/" +
                   (_product.ProductTypeIsPerKilo ? "кг." : "шт.");
        }

        private string GetPriceText(decimal price)
        {
            return price.ToString("#,0.00", _priceFormat) + " ₽";
        }

        private string GetQtyText(double qty)
        {
            if (!_product.ProductTypeIsPerKilo)
            {
                // N0 rounds to a whole number using the current culture, so 2.6 pieces show as 3.
                // Kilo quantities use default formatting with no rounding.
                return $"{qty:N0} шт.";
            }

            return $"{qty} кг";
        }

        private string GetQtyCorrectedText()
        {
            // With QtyInit 3 and Qty 2 on a piece item, this yields '3 шт.' wrapped in
            // strike-through tags, then an arrow, then '2 шт.'.
            return "<s>" + GetQtyText(_product.QtyInit) + "</s> → " + GetQtyText(_product.Qty);
        }

        private List<ListItemModificationValueViewModel> GetSelectedModifications(ProductModel productModel)
        {
            return productModel.SelectedModifications?.Select(
                    l => new ListItemModificationValueViewModel(l.Name, l.Value?.Description ?? string.Empty))
                .ToList() ?? new List<ListItemModificationValueViewModel>();
        }

        private string GetPreviewImageId(ProductModel d)
        {
            var previewImageId = d.SelectedModifications?.FirstOrDefault(k => !string.IsNullOrEmpty(k.Value?.PreviewImageId))?.Value?.PreviewImageId;
            return previewImageId ?? string.Empty;
        }
    }
}
