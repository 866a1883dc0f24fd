/*
 * Builds a ProductOffer from a catalogue Product, supplying fallbacks for missing data. Quantity
 * defaults to the product's basket step and modifications to an empty list, so the offer is never
 * given a null modification list.
 */
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Ecom.Extensions;

static class ProductOfferExtensions
{
    /// <summary>
    /// Title is preferred over Name, and the first media id over Image.Id. Gram_100 prices are
    /// scaled by 10, as in CartItemDtoMapper.ToProductModel, so 8 becomes 80. Missing price, weight
    /// and stock become 0, unit type becomes Piece and basket step becomes 1.
    /// </summary>
    public static ProductOffer CreateOffer(this Product product, double? qty = null, List<SelectedModification> modifications = null)
    {
        return new ProductOffer(
            offerId: product.Id,
            productId: product.ProductId.TryGetProductId(),
            qty: qty ?? product.BasketStep,
            name: product?.Title ?? product?.Name ?? string.Empty,
            price: product?.Price?.UnitType == ProductUnitType.Gram_100 ? product?.Price?.Value * 10 ?? 0 : product?.Price?.Value ?? 0,
            oldPrice: product?.OldPrice?.Value,
            saleActive: product?.IsSaleActive ?? false,
            discount: product?.Discount,
            weight: product?.Weight ?? 0,
            imageId: product?.Media?.FirstOrDefault() ?? product?.Image?.Id,
            balanceQty: product?.Stock?.Qty ?? 0,
            categoryCodes: product?.CategoryCodes,
            unitType: product?.Price?.UnitType ?? ProductUnitType.Piece,
            basketStep: product?.BasketStep ?? 1,
            code: product.Code,
            gimaId: product.GimaId,
            isAdult: product.IsAdult,
            isNew: product.IsNew,
            modifications: modifications ?? new List<SelectedModification>(),
            cashback: product.Cashback,
            collectible: product.Collectible,
            plusOnePromotion: product.PlusOnePromotion);
    }
}
