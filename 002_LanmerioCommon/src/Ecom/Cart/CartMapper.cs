/*
 * Turns cart DTOs into models and turns selected modifications back into DTOs. ValidateAndMap maps
 * available and unavailable items through CartItemDtoMapper, which gives pairs of a model (or
 * null) and an offer. Pairs that mapped build the CartModel together with the summary values.
 * Pairs that did not map form the invalid list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lanmerio.Common.Ecom.Cart
{
    using Lanmerio.Common.Extensions;
    using DTO;
    using Products;
    using Lanmerio.Common.Ecom.Cart.StampsWithdraw;
    using Lanmerio.Common.Ecom.ProducModels;

    public static class CartMapper
    {
        /// <summary>
        /// Items that map to a model go into the cart; the others are returned as invalid products
        /// (ids and modifications only), for the caller to remove from the server cart.
        /// </summary>
        public static (CartModel Cart, List<ProductOffer> invalidProducts) ValidateAndMap(CartDto dto)
        {
            var offers = dto.Items.Select(p => CartItemDtoMapper.ToProductModel(p, false)).ToList();
            var itemsUnavailable = dto.ItemsUnavailable.Select(p => CartItemDtoMapper.ToProductModel(p, true)).ToList();

            var model = new CartModel(
                offers.SelectNotNull(t => t.Item1),
                itemsUnavailable.SelectNotNull(t => t.Item1),
                dto.Summary.Discounts.Select(d => new CartDiscount((float)d.Value!, d.ValueInPercent!.Value, d.EndDate ?? "", d.IsLoyaltyProgramDiscount)),
                dto.Summary.DeliveryTotalPrice,
                dto.Summary.DeliveryPrice,
                dto.Summary.DeliveryOverPrice,
                dto.Summary.TotalWeight,
                (decimal)dto.Summary.Sum!,
                (decimal)dto.Summary.Total!,
                dto.Summary.StampDiscount);

            // An invalid item is one whose model is null; its offer is taken from the pair's
            // second element.
            var itemsFromSearch = offers.Where(t => t.Item1 == null).Select(t => t.Item2).Concat(
                itemsUnavailable.Where(t => t.Item1 == null).Select(t => t.Item2)).ToList();

            // An invalid entry is dropped when its GimaId matches an unavailable item that mapped
            // successfully, so that product is not returned as invalid.
            itemsFromSearch = itemsFromSearch.Where(ip => itemsUnavailable.All(iu => iu.Item1?.GimaId != ip.GimaId)).ToList();

            return (model, itemsFromSearch);
        }

        public static StampDiscountModel Map(StampDiscountDto dto)
        {
            return new StampDiscountModel(
                decimal.ToInt32(dto.Data.Stamps),
                dto.Data.CountDescription,
                dto.Data.Items.Select(x => new Lanmerio.Common.Ecom.Cart.StampsWithdrawViewModel.StampsWithdrawProductItemViewModel(x.Name,
                    x.DiscountPrice, x.FullPrice, x.ImageUrl)));

        }

        public static List<SelectedModificationDto> ToDto(this List<SelectedModification> modifications)
        {
            // Null and empty lists both give null rather than an empty list.
            if (modifications is null || !modifications.Any()) return null;

            return modifications.Select(c => new SelectedModificationDto
            {
                Code = c.Code,
                Value = c.Value?.Key ?? string.Empty
            })
            .ToList();
        }
    }
}
