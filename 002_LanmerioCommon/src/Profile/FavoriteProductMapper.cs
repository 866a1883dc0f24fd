/*
 * Turns a favorites-list product DTO into the catalogue Product, filling absent optional values
 * with neutral defaults so the cards need no null checks on them. Map is the extension entry
 * point; it hands prices to the private overload below and stock, discount, collectible, cashback,
 * promotion and rating to the shared mappers of the DTO, products and reviews namespaces.
 */
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Reviews.Model;

namespace Lanmerio.Common.Profile;

/// <summary>
/// Maps a product of the favorites list to the catalogue product the product cards show; like
/// Products.Mapper, Price, OldPrice, Stock and Modifications are never null.
/// </summary>
public static class FavoriteProductMapper
{
    /// <summary>
    /// A missing id becomes -1 and missing adult or wait-list flags become false. The sale counts
    /// as active only when the DTO says so and an old price value is present, so a sale flag with
    /// no old price shows as no sale.
    /// </summary>
    public static Product Map(this FavoriteProductDto dto)
    {
        return new Product
        {
            Id = dto.Id ?? -1,
            Code = dto.Code,
            Title = dto.Title,
            CategoryCodes = dto.CategoryCodes,
            Price = Map(dto.Price),
            OldPrice = Map(dto.OldPrice),
            Stock = dto.Stock == null ? new Stock() : Ecom.DTO.Mapper.Map(dto.Stock),
            IsActive = dto.Active,
            IsAdult = dto.IsAdult ?? false,
            IsNew = dto.IsNew,
            IsSaleActive = dto.SaleActive == true && dto.OldPrice?.Value != null,
            Media = dto.Media?.Select(id => (int)id).ToList() ?? new List<int>(),
            Description = new Description
            {
                Content = dto.Description?.Content ?? ""
            },
            GimaId = dto.GimaId?.ToString() ?? "",
            BasketStep = dto.BasketStep ?? 0,
            Discount = dto.Discount.Map(),
            Collectible = Ecom.Products.Mapper.Map(dto.Collectible),
            Cashback = dto.Cashback == null ? null : Ecom.Products.Mapper.Map(dto.Cashback),
            PlusOnePromotion = dto.PlusOnePromotion == null ? null : Ecom.Products.Mapper.Map(dto.PlusOnePromotion),
            Rate = dto.Rate == null ? null : ReviewMapper.Map(dto.Rate),
            InWaitList = dto.InWaitList ?? false,
            Modifications = new List<ProductModification>()
        };
    }

    /// <summary>
    /// A null price gives a default Price. A null value becomes 0 and a missing unit type becomes
    /// ProductUnitType.Unit, so { Value: null, UnitType: null } maps to 0 per unit with the DTO's
    /// currency.
    /// </summary>
    private static Price Map(FavoritePriceDto price) =>
        price == null
            ? new Price()
            : new Price
            {
                Value = price.Value ?? 0,
                Currency = price.Currency,
                UnitType = price.UnitType ?? ProductUnitType.Unit
            };
}
