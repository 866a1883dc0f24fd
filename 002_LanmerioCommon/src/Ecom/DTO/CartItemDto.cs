/*
 * A cart line as it arrives in JSON, plus a static mapper that turns it into ProductOffer objects.
 * ToProductModel always returns a shadow offer holding only the offer id, product id and resolved
 * modifications. The full offer comes back null when the product lacks fields it needs.
 * Unavailable items get a looser field check. Modifications come from Map, which resolves the
 * selected codes against the product's own catalogue.
 */
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Extensions;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Count and product are required and non-null, with the product under the short key "p";
    /// modifications and comment may be absent and then stay null.
    /// </summary>
    public class CartItemDto
    {
        [JsonProperty("count", Required = Required.Always)]
        public double Count { get; set; }

        [JsonProperty("p", Required = Required.Always)]
        public CartProductDto Product { get; set; }

        [JsonProperty("selectedModifications", Required = Required.Default)]
        public List<SelectedModificationDto> SelectedModifications { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }
    }

    public static class CartItemDtoMapper
    {
        /// <summary>
        /// The null checks below choose between the two outcomes, and they guarantee that
        /// SaleActive, Weight and BasketStep have values before their .Value reads.
        /// </summary>
        public static (ProductOffer model, ProductOffer shadow) ToProductModel(CartItemDto item, bool forUnavailable = false)
        {
            double price;
            // Unavailable items are checked only for id, name, sale flag, weight, basket step,
            // code, gima id and image id. Because price and stock are not checked, such an item
            // can still map to a full offer with price 0 and balance 0.
            if (forUnavailable)
            {
                if (item.Product.ProductId == null ||
                    string.IsNullOrWhiteSpace(item.Product.Name) ||
                     item.Product.SaleActive == null ||
                     item.Product.Weight == null ||
                     item.Product.BasketStep == null ||
                     string.IsNullOrWhiteSpace(item.Product.Code) ||
                     string.IsNullOrWhiteSpace(item.Product.GimaId) ||
                     item.Product.Image is { Id: null })
                {
                    var shadow = new ProductOffer(
                   item.Product.Id,
                   item.Product.ProductId.TryGetProductId(),
                   Map(item.SelectedModifications, item.Product.Modifications));

                    return (null, shadow);
                }
            }
            else
            {
                // Available items also need price currency, value and unit, stock quantity and
                // store, and a complete discount if one is present. An image object lacking an id
                // fails the check, while a missing image passes.
                if (item.Product.ProductId == null ||
                    string.IsNullOrWhiteSpace(item.Product.Name) ||
                    item.Product.Price == null ||
                    item.Product.Price.Currency == null ||
                    item.Product.Price.Value == null ||
                    item.Product.Price.UnitType == null ||
                    item.Product.SaleActive == null ||
                    item.Product.Weight == null ||
                    item.Product.Stock == null ||
                    item.Product.Stock.Qty == null ||
                    item.Product.Stock.StoreId == null ||
                    item.Product.BasketStep == null ||
                    string.IsNullOrWhiteSpace(item.Product.Code) ||
                    string.IsNullOrWhiteSpace(item.Product.GimaId) ||
                    item.Product.Discount != null && (item.Product.Discount.Value == null ||
                                                      item.Product.Discount.ValueInPercent == null ||
                                                      item.Product.Discount.EndDate == null) ||
                    item.Product.Image is { Id: null })
                {
                    var shadow = new ProductOffer(
                    item.Product.Id,
                    item.Product.ProductId.TryGetProductId(),
                    Map(item.SelectedModifications, item.Product.Modifications));

                    return (null, shadow);
                }
            }

            // PricePerOne wins when it and the price unit both exist. For Gram_100 it is scaled by
            // 10, so 12.5 becomes 125, the same scaling CreateOffer applies.
            if (item.Product is { PricePerOne: not null, Price.UnitType: not null })
            {
                price = item.Product.Price.UnitType.Value != ProductUnitType.Gram_100 ? item.Product.PricePerOne.Value : item.Product.PricePerOne.Value * 10;
            }
            else if (item.Product.Price is { Value: not null })
            {
                // Otherwise Price.Value is taken as the line total, so 300 with a count of 3 gives
                // 100. A Count of 0 yields Infinity or NaN in double arithmetic, not an exception.
                price = item.Product.Price.Value.Value / item.Count;
            }
            else
            {
                price = 0d;
            }

            // OldPrice is also divided by Count and stays null when absent. Balance falls back to
            // 0, unit type to the enum default and IsAdult to false. Category strings become
            // CategoryCodeDto objects with only Code set.
            var offer = new ProductOffer(
                offerId: item.Product.Id,
                productId: item.Product.ProductId.TryGetProductId(),
                qty: item.Count,
                name: item.Product.Name,
                price: price,
                oldPrice: item.Product.OldPrice?.Value / item.Count,
                saleActive: item.Product.SaleActive.Value,
                discount: item.Product.Discount.Map(),
                weight: item.Product.Weight.Value,
                imageId: item.Product.Image?.Id,
                balanceQty: item.Product.Stock?.Qty ?? 0,
                categoryCodes: new List<CategoryCodeDto>(item.Product.CategoryCodes?.Select(code => new CategoryCodeDto { Code = code })
                               ?? new List<CategoryCodeDto>()),
                unitType: item.Product.Price?.UnitType ?? default,
                basketStep: item.Product.BasketStep.Value,
                code: item.Product.Code,
                gimaId: item.Product.GimaId,
                isAdult: item.Product.IsAdult.GetValueOrDefault(),
                isNew: item.Product.IsNew,
                modifications: Map(item.SelectedModifications, item.Product.Modifications),
                cashback: item.Product.Cashback == null ? null : Products.Mapper.Map(item.Product.Cashback),
                collectible: item.Product.Collectible == null ? null : Products.Mapper.Map(item.Product.Collectible),
                plusOnePromotion: item.Product.PlusOnePromotion == null ? null : Products.Mapper.Map(item.Product.PlusOnePromotion),
                comment: item.Comment,
                tags: item.Product.Tags
            );

            var cartShadow = new ProductOffer(
                    item.Product.Id,
                    item.Product.ProductId.TryGetProductId(),
                    Map(item.SelectedModifications, item.Product.Modifications));

            return (offer, cartShadow);
        }

        /// <summary>
        /// Keeps selections whose code and value both exist in the catalogue, in the selections'
        /// order, and drops the rest. For example, color=red plus size=XL against a catalogue
        /// holding only color with red and blue yields one entry. When IsNullOrEmpty holds for
        /// either input, a fresh empty list is returned.
        /// </summary>
        public static List<SelectedModification> Map(List<SelectedModificationDto> dtoSelected, List<ProductModificationDto> dtoModifications)
        {
            if (dtoSelected.IsNullOrEmpty() || dtoModifications.IsNullOrEmpty())
            {
                return new List<SelectedModification>();
            }

            var selectedModifications = new List<SelectedModification>();

            foreach (var selected in dtoSelected)
            {
                var dtoModification = dtoModifications.FirstOrDefault(c => c.Code == selected.Code);
                if (dtoModification == null)
                {
                    continue;
                }

                var dtoModificationValue = dtoModification.Values.FirstOrDefault(c => c.Value == selected.Value);

                if (dtoModificationValue == null)
                {
                    continue;
                }

                // Code and name come from the catalogue entry, not from the selection.
                var selectedModification = new SelectedModification(dtoModification.Code, dtoModification.Name, Map(dtoModificationValue));
                selectedModifications.Add(selectedModification);
            }
            return selectedModifications;
        }

        /// <summary>
        /// The DTO Value becomes Key and Image becomes ImageIds.
        /// </summary>
        static ProductModificationValue Map(ProductModificationValueDto dto) =>
            new()
            {
                Description = dto.Description,
                ImageIds = dto.Image,
                Key = dto.Value,
                PreviewImageId = dto.PreviewImageId
            };
    }
}
